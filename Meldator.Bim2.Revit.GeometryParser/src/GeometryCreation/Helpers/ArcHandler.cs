using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Creation;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers
{
    /// <summary>
    /// Builds arcs from model points given in meters by working in a space scaled by
    /// PRECISION_COEFF and scaling the result back.
    /// </summary>
    public class ArcHandler
    {
        public const int PRECISION_COEFF = 1000;

        /// <summary>
        /// With scaled true the points are taken as already multiplied by PRECISION_COEFF; the
        /// radius is the distance from center to start.
        /// </summary>
        public static Autodesk.Revit.DB.Curve GetArcByCenterPoint(XYZ arcCenter, XYZ arcStart, XYZ arcEnd, XYZ normVec = null, bool scaled = false)
        {
            var cAC = arcCenter;
            var cAS = arcStart;
            var cAE = arcEnd;

            // Arcs in revit are created using XYZ with milimeter precision, but bims uses meter measure
            if (!scaled)
            { 
                cAC = cAC * PRECISION_COEFF;
                cAS = cAS * PRECISION_COEFF;
                cAE = cAE * PRECISION_COEFF;
            }

            if (normVec == null)
            {
                normVec = GetPlaneNormal(cAC, cAS, cAE);
            }
                
            //scale arcs to get into correct values
            Transform BackToMeterTransform = Transform.Identity;
            // Scaling by 1/1000 undoes the earlier multiplication, e.g. a 2500 radius in scaled
            // space becomes 2.5.
            BackToMeterTransform = BackToMeterTransform.ScaleBasisAndOrigin(1.0 / PRECISION_COEFF);

            var mainLine = Line.CreateBound(cAC, cAS);
            var angle = mainLine.Direction.AngleTo(cAE - cAC);
            // When end lies in the start direction from the center, the angle is 0 and a full
            // circle is returned instead of a degenerate arc.
            if (angle == 0)
            {
                var fullCirclePlane = Plane.CreateByNormalAndOrigin(normVec, cAC);
                var fullCircle = Arc.Create(fullCirclePlane, mainLine.Length, 0, 2 * Math.PI);
                return fullCircle.CreateTransformed(BackToMeterTransform);
            }
            // The start vector is rotated by half the angle about the normal to get a point on the
            // arc between start and end, which Arc.Create needs to pick the side; e.g. a 90 degree
            // span gives a middle point at 45 degrees.
            var fakeEnd = Transform.CreateRotation(normVec, angle / 2).OfPoint(cAS -cAC) + cAC;
            
            var mainArc = Arc.Create(cAS, cAE, fakeEnd);
            
            return mainArc.CreateTransformed(BackToMeterTransform);
        }

        /// <summary>
        /// Returns a full circle as two half arcs, 0 to pi and pi to 2pi, around the center through
        /// the start point.
        /// </summary>
        public static List<Curve> GetHalfArcsByCenterPoint(XYZ arcCenter, XYZ arcStart, XYZ normVec = null, bool scaled = false)
        {
            var arcs = new List<Curve>();

            var cAC = arcCenter;
            var cAS = arcStart;
            // End equals start, so the three points are collinear and the default normal is used
            // unless normVec is given.
            var cAE = arcStart;

            // Arcs in revit are created using XYZ with milimeter precision, but bims uses meter measure
            if (!scaled)
            {
                cAC = cAC * PRECISION_COEFF;
                cAS = cAS * PRECISION_COEFF;
                cAE = cAE * PRECISION_COEFF;
            }

            if (normVec == null)
            {
                normVec = GetPlaneNormal(cAC, cAS, cAE);
            }

            //scale arcs to get into meters
            Transform BackToMeterTransform = Transform.Identity;
            BackToMeterTransform = BackToMeterTransform.ScaleBasisAndOrigin(1.0 / PRECISION_COEFF);

            var mainLine = Line.CreateBound(cAC, cAS);
            var normalPlane = Plane.CreateByNormalAndOrigin(normVec, cAC);
            var arc1 = Arc.Create(normalPlane, mainLine.Length, 0, Math.PI);
            var arc2 = Arc.Create(normalPlane, mainLine.Length, Math.PI, 2 * Math.PI);

            arcs.Add(arc1.CreateTransformed(BackToMeterTransform));
            arcs.Add(arc2.CreateTransformed(BackToMeterTransform));

            return arcs;
        }

        /// <summary>
        /// Create arc by points and tangent point
        /// </summary>
        /// <param name="TangentStart">Tangent start point</param>
        /// <param name="ArcStart">Arc start point</param>
        /// <param name="ArcEnd">Arc finish point</param>
        /// <param name="normVec">Perpendicular vector to arc plane</param>
        /// <returns>Arc geometry</returns>
        public static Autodesk.Revit.DB.Curve GetTangentialArc(XYZ TangentStart, XYZ ArcStart, XYZ ArcEnd, XYZ normVec = null)
        {
            var cTS = TangentStart * PRECISION_COEFF;
            var cAS = ArcStart * PRECISION_COEFF;
            var cAE = ArcEnd * PRECISION_COEFF;

            if (normVec == null)
            {
                normVec = GetPlaneNormal(cTS, cAS, cAE);
            }

            // The center is where the normal to the tangent at the arc start meets the
            // perpendicular bisector of the chord; parallel lines give no center and null is
            // returned.
            if (normVec == null) return null;
            
            //shift lines in order to cross at middle and create rect triangle
            var ArcMiddle = new XYZ((cAS.X + cAE.X) / 2, (cAS.Y + cAE.Y) / 2, (cAS.Z + cAE.Z) / 2);
            var firstPerpendicular = GetPerpendicular(cTS, cAS, normVec);
            var secondPerpendicular = GetPerpendicular(cAS, ArcMiddle, normVec);

            var ArcCenter = GetIntersection(firstPerpendicular, secondPerpendicular);

            if (ArcCenter == null)
            {
                return null;
            }

            // Points here are already scaled, so scaled is true to avoid multiplying them twice.
            return GetArcByCenterPoint(ArcCenter, cAS, cAE, normVec, true);
        }

        /// <summary>
        /// Gets perpendicular line crossing start point rotated around end point on 90 degree
        /// </summary>
        /// <param name="startPoint">Point to create a line crossing</param>
        /// <param name="endPoint">Point for rotation reference point</param>
        /// <param name="normVec">Normal vector for angle rotation</param>
        /// <returns>Perpendicular line</returns>
        private static Autodesk.Revit.DB.Line GetPerpendicular(XYZ startPoint, XYZ endPoint, XYZ normVec)
        {
            // Rotates startPoint by 90 degrees about endPoint in the arc plane; the unbound line
            // runs through the rotated point toward endPoint.
            var rotatedTangent = Autodesk.Revit.DB.Transform.CreateRotation(normVec, Math.PI / 2).OfPoint(startPoint - endPoint) + endPoint;
            return Line.CreateUnbound(rotatedTangent, rotatedTangent - endPoint);
        }

        /// <summary>
        /// Gets plane normal vector by three points and if points are ingonsidtent gets normal by predefined plane
        /// </summary>
        /// <param name="firstPoint">First plane crossing point</param>
        /// <param name="secondPoint">Second plane crossing point</param>
        /// <param name="thirdPoint">Third plane crossing point</param>
        /// <returns>Normal vector for plane crossing three points</returns>
        private static XYZ GetPlaneNormal(XYZ firstPoint, XYZ secondPoint, XYZ thirdPoint)
        {
            Autodesk.Revit.DB.Plane normalPlane = null;
            try
            {
                normalPlane = Plane.CreateByThreePoints(firstPoint, secondPoint, thirdPoint);
            }
            catch (ArgumentsInconsistentException exception) //Points are on one line
            {
                // Collinear points define no plane, so the XZ plane with normal +Y is used
                // instead.
                normalPlane =
                    Plane.CreateByNormalAndOrigin(new XYZ(0, 1, 0), new XYZ(0, 0, 0)); //Use default plane normal
            }

            return normalPlane.Normal;
        }

        /// <summary>
        /// Gets single beginning point of intersection between two lines
        /// </summary>
        /// <param name="firstLine">First intersecting line</param>
        /// <param name="secondLine">Second intersecting line</param>
        /// <returns>Point of intersection</returns>
        private static XYZ GetIntersection(Line firstLine, Line secondLine)
        {
            var intersectionResult = firstLine.Intersect(secondLine, CurveIntersectResultOption.Detailed);

            if (intersectionResult == null ||
                intersectionResult.Result != SetComparisonResult.Overlap) return null;

            var intersectionPoints = intersectionResult.GetOverlaps();
            if (intersectionPoints == null || intersectionPoints.Count < 1) return null;

            // Only the start point of an overlap is returned; null when no overlap point has type
            // Begin.
            return intersectionPoints.FirstOrDefault(x => x.Type == CurveOverlapPointType.Begin)?.Point;
        }
    }
}
