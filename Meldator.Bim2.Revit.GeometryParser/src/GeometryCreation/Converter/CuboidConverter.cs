/*
 * Builds the bottom rectangle and the height of an axis-aligned cuboid. Both methods trace the
 * same four edges at the minimum Z: one packs them into a CurveArrArray holding a single
 * CurveArray, and the other into a CurveLoop.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using System.Collections.Generic;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter
{
    public static class CuboidConverter
    {
        public static (CurveArrArray, double) GetBottomCornersAndHeight(Cuboid cuboid)
        {
            XYZ startPoint = cuboid.MinPoint.ToXYZ();
            XYZ endPoint = cuboid.MaxPoint.ToXYZ();

            CurveArrArray curveArrArray = new CurveArrArray();
            CurveArray curveArray = new CurveArray();
            // Height is MaxPoint.Z minus MinPoint.Z after conversion, so it is negative if
            // MinPoint lies above MaxPoint.
            double height = endPoint.Z - startPoint.Z;
            // Corners run (minX,minY), (maxX,minY), (maxX,maxY), (minX,maxY), which is
            // counter-clockwise seen from above when MinPoint is the smaller corner. For example,
            // min (0,0) and max (2,1) give (0,0), (2,0), (2,1), (0,1).
            List<XYZ> corners = new List<XYZ>
            {
                new XYZ(startPoint.X, startPoint.Y, startPoint.Z),
                new XYZ(endPoint.X, startPoint.Y, startPoint.Z),
                new XYZ(endPoint.X, endPoint.Y, startPoint.Z),
                new XYZ(startPoint.X, endPoint.Y, startPoint.Z)
            };
            // Line.CreateBound rejects zero-length lines, so MinPoint and MaxPoint must differ in
            // both X and Y.
            Line bottom = Line.CreateBound(corners[0], corners[1]);
            Line right = Line.CreateBound(corners[1], corners[2]);
            Line top = Line.CreateBound(corners[2], corners[3]);
            Line left = Line.CreateBound(corners[3], corners[0]);
            curveArray.Append(bottom);
            curveArray.Append(right);
            curveArray.Append(top);
            curveArray.Append(left);
            curveArrArray.Append(curveArray);

            return (curveArrArray, height);

        }

        public static (CurveLoop, double) GetCurveLoopBottomCornersAndHeight(Cuboid cuboid)
        {
            XYZ startPoint = cuboid.MinPoint.ToXYZ();
            XYZ endPoint = cuboid.MaxPoint.ToXYZ();

            List<Curve> curves = new List<Curve>();
            double height = endPoint.Z - startPoint.Z;
            List<XYZ> corners = new List<XYZ>
            {
                new XYZ(startPoint.X, startPoint.Y, startPoint.Z),
                new XYZ(endPoint.X, startPoint.Y, startPoint.Z),
                new XYZ(endPoint.X, endPoint.Y, startPoint.Z),
                new XYZ(startPoint.X, endPoint.Y, startPoint.Z)
            };
            Line bottom = Line.CreateBound(corners[0], corners[1]);
            Line right = Line.CreateBound(corners[1], corners[2]);
            Line top = Line.CreateBound(corners[2], corners[3]);
            Line left = Line.CreateBound(corners[3], corners[0]);
            curves.Add(bottom);
            curves.Add(right);
            curves.Add(top);
            curves.Add(left);

            // CurveLoop.Create checks that the edges join end to start, which holds because each
            // edge starts where the previous one ended.
            return (CurveLoop.Create(curves), height);

        }
    }
}
