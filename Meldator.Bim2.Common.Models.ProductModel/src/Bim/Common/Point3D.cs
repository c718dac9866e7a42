namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Common
{
    /// <summary>
    /// Represent a 3D point/vector
    /// </summary>
    public class Point3D
    {
        /// <summary>
        /// Gets or sets the x of the point
        /// </summary>
        public double X { get; set; } = 0d;

        /// <summary>
        /// Gets or sets the y of the point
        /// </summary>
        public double Y { get; set; } = 0d;

        /// <summary>
        /// Gets or sets the z of the point
        /// </summary>
        public double Z { get; set; } = 0d;

        /// <summary>
        /// Ctor
        /// </summary>
        public Point3D()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="x">x coordinate</param>
        /// <param name="y">y coordinate</param>
        /// <param name="z">z coordinate</param>
        public Point3D(double x, double y, double z)
        {
            // Both operators below return a new point and leave their operands unchanged; a null
            // operand throws. Subtraction gives the vector between two points, e.g. (5,2,0) -
            // (1,2,0) = (4,0,0).
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Override the + operator
        /// </summary>
        /// <param name="a">a point or vector</param>
        /// <param name="b">a point or vector</param>
        /// <returns>Translation</returns>
        public static Point3D operator +(Point3D a, Point3D b) => new Point3D(a.X + b.X, a.Y + b.Y, a.Z + b.Z);

        /// <summary>
        /// Override the - operator
        /// </summary>
        /// <param name="a">a point or vector</param>
        /// <param name="b">a point or vector</param>
        /// <returns>Rotation</returns>
        public static Point3D operator -(Point3D a, Point3D b) => new Point3D(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    }
}
