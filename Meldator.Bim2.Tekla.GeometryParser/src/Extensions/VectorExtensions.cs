/*
 * Converts Tekla model points, arcs and matrix transforms to and from the geometry library's
 * Vector3, UnitVector3 and Arc3 types, copying X, Y and Z unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;

namespace Meldator.Bim2.Tekla.GeometryParser
{
    /// <summary>
    /// Conversions between the model's points and the geometry library's vectors.
    /// </summary>
    public static class VectorExtensions
    {
        public static Point ToPoint(this Vector3 vector) => new Point(vector.X, vector.Y, vector.Z);

        public static Vector3 ToVector3(this Point point) => new Vector3(point.X, point.Y, point.Z);

        public static Vector ToVector(this Vector3 vector) => new Vector(vector.X, vector.Y, vector.Z);

        public static Vector ToVector(this UnitVector3 vector) => new Vector(vector.X, vector.Y, vector.Z);

        /// <summary>
        /// The arc's Angle is read as radians.
        /// </summary>
        public static Arc3 ToArc3(this Arc arc) => new Arc3(arc.CenterPoint.ToVector3(), arc.StartPoint.ToVector3(), arc.Normal.ToVector3(), Angle.FromRadians(arc.Angle));

        /// <summary>
        /// The points are transformed at once by ToList, so later changes to the input list do not
        /// alter the result.
        /// </summary>
        public static IEnumerable<Point> Transform(this Matrix matrix, List<Point> points) => points.Select(matrix.Transform).ToList();
    }
}
