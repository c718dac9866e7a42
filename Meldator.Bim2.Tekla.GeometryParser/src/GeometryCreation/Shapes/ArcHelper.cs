using System;
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes
{
    public class ArcHelper
    {
        public const int MAX_SEGMENT_COUNT = 36;

        public const int MIN_SEGMENT_LENGTH = 5;

        /// <summary>
        /// Find the tangent arc that passes through 2 points following the same initial tangent
        /// </summary>
        /// <param name="TangentStart"></param>
        /// <param name="ArcStart"></param>
        /// <param name="ArcEnd"></param>
        /// <param name="arc"></param>
        /// <returns></returns>
        public static bool GetTangentArc(Vector3 TangentStart, Vector3 ArcStart, Vector3 ArcEnd, out global::Tekla.Structures.Geometry3d.Arc arc)
        {
            arc = null;
            //Need to remove the axis which is not used (avoid problem with our few flat profiles)
            Plane3 profileNormalPlane = new Plane3(TangentStart, ArcStart, ArcEnd);
            UnitVector3 normalVector = profileNormalPlane.Normal;
            // An axis is flagged when the plane normal has no component on it; for a profile in
            // the XZ plane the normal is along Y, so X and Z are flagged.
            bool[] mask = new bool[] {
                normalVector.X == 0, // not the normal axis
                normalVector.Y == 0,
                normalVector.Z == 0
            };

            // Work in 2d instead of 3d by removing the unneeded axis
            Vector2 tangentStart2d = To2D(TangentStart, mask);
            Vector2 startArc2d = To2D(ArcStart, mask);
            Vector2 endArc2d = To2D(ArcEnd, mask);
            // Vector perpendicular to other 2 vectors

            //the perpendicular of the arc end points direction : used to compute part of the intersection line of 2 planes
            var perp2d = new Segment2(startArc2d, endArc2d).Direction.Perpendicular();
            //the perpendicular of the tangent direction : used to compute part of the intersection line of 2 planes
            var tangent2d = new Segment2(tangentStart2d, startArc2d).Direction.Perpendicular();

            // Transform 2d perpendicular vectors into 3d vectors
            var tangent = To3D(new Vector2(tangent2d.X, tangent2d.Y), mask);
            var perp = To3D(new Vector2(perp2d.X, perp2d.Y), mask);

            // Mid-point of the arc's 2 points
            var midPoint = new Vector3((ArcStart.X + ArcEnd.X) / 2, (ArcStart.Y + ArcEnd.Y) / 2, (ArcStart.Z + ArcEnd.Z) / 2);
            // Just 2 'infinite' lines which intersect 
            var line = new Line(ArcStart.ToPoint(), ArcStart.ToPoint() + tangent.ToPoint());
            var line2 = new Line(midPoint.ToPoint(), midPoint.ToPoint() + perp.ToPoint());
            // Get the intersection point

            var intersectionPoint = Intersection.LineToLine(line, line2);

            // if no intersection point or too far away from the arc : return false

            if (intersectionPoint == null || intersectionPoint.Length() > 0.1)
            {
                return false;
            }

            // Calculate the angle of the arc

            var angle = line.Direction.GetAngleBetween(line2.Direction) * 2;

            arc = new global::Tekla.Structures.Geometry3d.Arc(
                // Center 
                intersectionPoint.StartPoint,
                // A point on the circumference (first point of arc)
                ArcStart.ToPoint(),
                // Normal vector
                new global::Tekla.Structures.Geometry3d.Vector(normalVector.X, normalVector.Y, normalVector.Z),
                // Angle
                angle
            );
            return true;
        }

        public static global::Tekla.Structures.Geometry3d.Arc GetArc(Vector3 ArcCenter, Vector3 ArcStart, Vector3 ArcEnd)
        {
            var normal = new Vector3();
            // When start and end coincide the three points give no plane, so the normal is fixed
            // to the Y axis; both branches of each conditional yield the same value, so the result
            // is always (0, 1, 0).
            if (ArcStart.Equals(ArcEnd))
            {
                normal = new Vector3(ArcCenter.X == ArcStart.X && ArcStart.X == ArcEnd.X ? 0 : 0, ArcCenter.Y == ArcStart.Y && ArcStart.Y == ArcEnd.Y ? 1 : 1, ArcCenter.Z == ArcStart.Z && ArcStart.Z == ArcEnd.Z ? 0 : 0);
            }
            else
            {
                Plane3 profileNormalPlane = new Plane3(ArcCenter, ArcStart, ArcEnd);
                normal = profileNormalPlane.Normal.ToVector().ToVector3();
            }

            // The angle is always a full turn, so the arc runs 2π from ArcStart and ArcEnd only
            // chooses the plane.
            var angle = 2 * Math.PI;
            var otherArc = new global::Tekla.Structures.Geometry3d.Arc(
                // Center 
                ArcCenter.ToPoint(),
                // A point on the circumference (first point of arc)
                ArcStart.ToPoint(),
                // Normal vector
                new global::Tekla.Structures.Geometry3d.Vector(normal.X, normal.Y, normal.Z),
                // Angle
                angle
            );
            return otherArc;
        }

        // Transform a 3d vector into a 2d vector according to the mask
        private static Vector2 To2D(Vector3 vector3, bool[] mask)
        {
            // The first coordinate is X when X is flagged and Y otherwise; the second is Z when Z
            // is flagged and Y otherwise.
            return new Vector2(mask[0] ? vector3.X : vector3.Y, mask[2] ? vector3.Z : vector3.Y);
        }

        // Transform a 2d vector into a 3d vector according to the mask
        private static Vector3 To3D(Vector2 vector2, bool[] mask)
        {
            // Coordinates are placed back only on the flagged axes, and unflagged axes are set to
            // zero.
            return new Vector3(mask[0] ? vector2.X : 0, mask[1] ? mask[0] ? vector2.Y : vector2.X : 0, mask[2] ? vector2.Y : 0);
        }

        public static List<Vector3> TesselateArc(global::Tekla.Structures.Geometry3d.Arc arc)
        {
            var arc3 = arc.ToArc3();
            var points = new List<Vector3>();

            //Calculate the number of segments required
            double deflection = (2.0 / arc.Radius / 2); //delta = the angle of deviation between two tesselation points
            // With radius 50 and a quarter turn, π/2 / 0.02 gives 78, which the cap then cuts to
            // 36; an angle below one deflection step gives a count of zero.
            var count = (int)(arc.Angle / deflection);
            count = Math.Min(count, MAX_SEGMENT_COUNT);

            // A count of zero makes this a division by zero, so the loop adds nothing and only the
            // end point is returned.
            var increment = arc.Angle / count;                                  // delta in radians between the tesselation points
            for (int i = 0; i < count; i++)
            {
                var angle = Angle.FromRadians(arc3.StartAngle.Radians + (increment * i));  // Keep calculing the next angle

                points.Add(arc3.GetEdgePoint(angle));
            }
            // The loop stops one step short of the end angle, so the exact end point is added
            // separately to close the arc.
            points.Add(arc.EndPoint.ToVector3());
            return points;
        }
    }
}
