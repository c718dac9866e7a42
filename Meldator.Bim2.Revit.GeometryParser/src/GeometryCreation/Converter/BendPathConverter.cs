/*
 * Turns a rebar bend path of line and arc segments into a Revit CurveLoop, and builds a circle of
 * the bar's radius at the path's start as its cross-section. Some curves are built larger and then
 * shrunk by a uniform scale about the world origin, which puts them back at their true
 * coordinates.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers;
using System;
using System.Collections.Generic;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter
{
    public class BendPathConverter
    {
        public static CurveLoop ToCurveLoop(LinkedList<RebarSegment> rebarSegments)
        {
            var curves = new List<Curve>();
            foreach (var rebarSegment in rebarSegments)
            {
                switch (rebarSegment.Type)
                {
                    case RebarSegmentType.Arc:
                        curves.Add(ArcHandler.GetArcByCenterPoint(rebarSegment.CenterPoint.ToXYZ(), rebarSegment.StartPoint.ToXYZ(), rebarSegment.EndPoint.ToXYZ(), null, false));
                        break;
                    case RebarSegmentType.Line:
                        // The line is built between points multiplied by 100 and then scaled by
                        // 0.01 about the world origin, so it ends up between the segment's own
                        // points.
                        Transform scaleFactor = Transform.Identity;
                        scaleFactor = scaleFactor.ScaleBasisAndOrigin(0.01);
                        var line1 = Line.CreateBound(rebarSegment.StartPoint.ToXYZ() * 100, rebarSegment.EndPoint.ToXYZ() * 100);
                        curves.Add(line1.CreateTransformed(scaleFactor));
                        break;
                }
            }
            return CurveLoop.Create(curves);
        }

        public static CurveLoop GetSweepProfile(RebarSegment firstSegment, double rebarRadius)
        {
            var curves = new List<Curve>();
            var origin = firstSegment.StartPoint.ToXYZ() * 1000;
            var end = firstSegment.EndPoint.ToXYZ() * 1000;
            // The radius is scaled by 1000 like the points and converted from metres to feet. For
            // a 0.006 m bar this gives 19.685, which the final 0.001 scale turns into 0.019685 ft.
            var rebarRadiusFeet = rebarRadius * 1000 * 3.28084;
            var normal = end - origin;
            // A line segment makes the circle's plane perpendicular to that segment, so its ends
            // must differ; an arc segment uses the plane normal to X.
            if (firstSegment.Type == RebarSegmentType.Arc)
                normal = XYZ.BasisX;

            var plane = Plane.CreateByNormalAndOrigin(normal.Normalize(), origin);
            var firstHalfFirstSegment = Arc.Create(
                plane,
                rebarRadiusFeet,
                0,
                Math.PI);
            var secondHalfFirstSegment = Arc.Create(
                plane,
                rebarRadiusFeet,
                Math.PI,
                2 * Math.PI);
            var scaleFactor = Transform.Identity;
            scaleFactor = scaleFactor.ScaleBasisAndOrigin(0.001);
            curves.Add(firstHalfFirstSegment.CreateTransformed(scaleFactor));
            curves.Add(secondHalfFirstSegment.CreateTransformed(scaleFactor));
            return CurveLoop.Create(curves);
        }
    }
}
