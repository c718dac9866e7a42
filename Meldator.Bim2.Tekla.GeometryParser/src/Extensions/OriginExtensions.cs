/*
 * Scales an origin's position by a factor and returns the result as a new Origin.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects;
using Tekla.Structures.Model;

using Tekla.Structures.Geometry3d;
using MtVector3 = Tekla.Structures.Geometry3d.Vector;

namespace Meldator.Bim2.Tekla.GeometryParser.Extensions
{
    public static class OriginExtensions
    {
       public static Origin Multiply(this Origin origin, double d)
        {
            // Rotations passes through unscaled; for example (1, 2, 3) times 1000 gives (1000,
            // 2000, 3000) with the same rotations.
            return new Origin { X = origin.X*d, Y = origin.Y * d, Z = origin.Z * d, Rotations = origin.Rotations };
        }
    }
}
