/*
 * Converts an Origin's X, Y and Z to a Revit XYZ, scaling metres to feet by 3.28084; the Origin's
 * rotations are not read here.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter
{
    public static class OriginExtensions
    {
        public static XYZ ToXYZ(this Origin profilePoint)
        {
            return new XYZ(
                profilePoint.X * 3.28084,
                profilePoint.Y * 3.28084,
                profilePoint.Z * 3.28084
            );
        }

    }
}
