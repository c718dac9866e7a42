/*
 * Converts between Point3D in metres and Revit XYZ in feet: ToXYZ divides by 0.3048 and ToPoint3D
 * multiplies by it, so a round trip gives back the same values up to rounding.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter
{
    public static class Point3DExtensions
    {
        public static XYZ ToXYZ(this Point3D profilePoint)
        {
            return new XYZ(
                profilePoint.X / 0.3048,
                profilePoint.Y / 0.3048,
                profilePoint.Z / 0.3048
            );
        }
        public static Point3D ToPoint3D(this XYZ point)
        {
            return new Point3D(
                point.X * 0.3048,
                point.Y * 0.3048,
                point.Z * 0.3048
            );
        }

    }
}
