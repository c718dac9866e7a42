/*
 * Converts profile points, or a bare X, Y and Z, to Revit XYZ by scaling metres to feet by
 * 3.28084, the same factor as the Origin conversion.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;


namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter
{
    public static class ProfileExtensions
    {
        public static XYZ ToXYZ(this ProfilePoint profilePoint)
        {
            return new XYZ(
                profilePoint.X * 3.28084,
                profilePoint.Y * 3.28084,
                profilePoint.Z * 3.28084
            );
        }
        public static XYZ ToXYZ(double X, double Y,double Z)
        {
            return new XYZ(
                X * 3.28084,
                Y * 3.28084,
                Z * 3.28084
            );
        }
    }
}
