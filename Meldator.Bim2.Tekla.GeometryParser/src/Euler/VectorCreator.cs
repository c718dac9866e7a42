/*
 * Converts three Euler angles into a Matrix3 rotation matrix. It computes each angle's sine and
 * cosine once, then fills the matrix column by column for the chosen axis order.
 */
using Tekla.Common.Geometry;

namespace Meldator.Bim2.Tekla.GeometryParser.Euler
{
    public class VectorCreator
    {
        public enum EEulerOrder
        {
            ORDER_XYZ = 0, //!< XYZ 
            ORDER_YZX = 1, //!< YZX 
            ORDER_ZXY = 2, //!< ZXY 
            ORDER_ZYX = 3, //!< ZYX 
            ORDER_YXZ = 4, //!< YXZ 
            ORDER_XZY = 5  //!< XZY 
        };

        private Matrix3 Matrix;
        public Matrix3 EulerAnglesToMatrix( Vector3 inEulerAngle, EEulerOrder EulerOrder )
        {
            Matrix3 outMatrix = new Matrix3();
            {
                // The angles go straight into Math.Sin and Math.Cos, so they are in radians; for
                // example an X of π/2 gives xs = 1 and xc = 0.
                double xs = System.Math.Sin(inEulerAngle.X);
                double ys = System.Math.Sin(inEulerAngle.Y);
                double zs = System.Math.Sin(inEulerAngle.Z);
                double xc = System.Math.Cos(inEulerAngle.X);
                double yc = System.Math.Cos(inEulerAngle.Y);
                double zc = System.Math.Cos(inEulerAngle.Z);
                // Only ORDER_XYZ sets any columns; every other order falls to default and returns
                // the newly constructed matrix as it was created.
                switch (EulerOrder)
                {
                    case EEulerOrder.ORDER_XYZ:
                    {
                        // With all three angles zero, the columns come out as (1,0,0), (0,1,0) and
                        // (0,0,1), which is the identity matrix.
                        outMatrix.SetColumn(0, new Vector3(       +yc*zc,                -yc*zs,    ys));
                        outMatrix.SetColumn(1, new Vector3(zc*xs*ys+zs*xc, zc*xc-xs*zs*ys,    -yc*xs));
                        outMatrix.SetColumn(2, new Vector3(-zc*xc*ys+xs*zs, zc*xs+zs*xc*ys,   xc*yc));
                        break;
                    }
                    default:
                        break;
                }
            }
            return outMatrix;
        }
    }
}
