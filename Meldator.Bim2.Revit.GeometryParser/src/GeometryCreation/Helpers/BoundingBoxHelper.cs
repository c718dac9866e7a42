/*
 * Merges the Revit bounding boxes of a list of elements into one axis-aligned box that encloses
 * them all, by folding each element's box into a running union.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers
{
    public class BoundingBoxHelper
    {
        /// <summary>
        /// The first element's box starts the union, so only the elements' boxes are merged; no
        /// elements give null.
        /// </summary>
        public static BoundingBoxXYZ GetElementsBB(List<ElementId> elements, Document doc)
        {
            BoundingBoxXYZ bb = null;
            foreach (var elemId in elements)
            {
                var boundingbox = doc.GetElement(elemId).get_BoundingBox(null);
                bb = bb == null ? boundingbox : AddBoundingBox(bb, boundingbox);
            }
            return bb;
        }

        /// <summary>
        /// Builds a new box and leaves both inputs unchanged: each Max coordinate is the larger of
        /// the two and each Min the smaller, so X ranges 0..2 and 1..5 give 0..5.
        /// </summary>
        public static BoundingBoxXYZ AddBoundingBox(BoundingBoxXYZ first, BoundingBoxXYZ second)
        {
            var BB = new BoundingBoxXYZ();
            BB.Max = new XYZ(Math.Max(first.Max.X, second.Max.X), Math.Max(first.Max.Y, second.Max.Y), Math.Max(first.Max.Z, second.Max.Z));
            BB.Min = new XYZ(Math.Min(first.Min.X, second.Min.X), Math.Min(first.Min.Y, second.Min.Y), Math.Min(first.Min.Z, second.Min.Z));

            return BB;
        }
    }
}
