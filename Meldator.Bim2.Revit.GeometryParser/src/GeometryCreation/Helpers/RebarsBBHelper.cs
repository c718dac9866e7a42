/*
 * Collects the boxes of rebar parts into one box per visibility parameter and later builds each
 * box as a solid part. CalculateBoundingBox merges the boxes of one part's created elements and
 * files the result under its parameter's key. GetCreatedIds then turns every stored box into a
 * cuboid part shown only at medium detail. AddPartBoundingBox decides which parts are collected.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using System;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers
{
    /// <summary>
    /// Pairs a box with its cuboid and parameter; assigning BB through the property recomputes
    /// Cuboid from the new Min and Max, which keeps the two in step.
    /// </summary>
    public struct RebarsBB
    {
        private BoundingBoxXYZ bb;
        public BoundingBoxXYZ BB
        {
            get { return bb; }
            set 
            {
                bb = value;
                Cuboid = new Cuboid()
                {
                    MinPoint = bb.Min.ToPoint3D(),
                    MaxPoint = bb.Max.ToPoint3D()
                };
            }
        }
        public Cuboid Cuboid;
        public FamilyParameter Parameter;

    }

    public class RebarsBBHelper
    {

        private Document Document { get; set; }

        public Dictionary<string, RebarsBB> BoundingBoxes { get; set; } = new Dictionary<string, RebarsBB>();
        public FamilyElementVisibility Visibility { get; set; } = new FamilyElementVisibility(FamilyElementVisibilityType.Model);

        public RebarsBBHelper(Document doc)
        {
            Document = doc;
            // Boxes appear only at medium detail, which is the level where MeldatorObject hides
            // the rebars they enclose.
            Visibility.IsShownInFine = false;
            Visibility.IsShownInMedium = true;
            Visibility.IsShownInCoarse = false;
        }

        public void CalculateBoundingBox(List<ElementId> CreatedIds, FamilyParameter partParam)
        {
            // The start box is inverted, with Min at MaxValue and Max at MinValue, so the first
            // merge yields exactly the first element's box.
            var bb = new BoundingBoxXYZ();
            bb.Min = new XYZ(Double.MaxValue, Double.MaxValue, Double.MaxValue);
            bb.Max = new XYZ(Double.MinValue, Double.MinValue, Double.MinValue);

            foreach (var id in CreatedIds)
            {
                var boundingbox = Document.GetElement(id).get_BoundingBox(null);
                bb = Merge(bb, boundingbox);
            }
            AddBoundingBox(bb, partParam);
        }

        public List<ElementId> GetCreatedIds(XYZ insertionPoint)
        {
            List<ElementId> toReturn = new List<ElementId>();
            foreach (var pair in this.BoundingBoxes)
            {
                var cuboid = pair.Value;
                // Each stored box gets its own transaction and is placed at insertionPoint with
                // the identity transform, so it has no extra rotation.
                Transaction createPart = new Transaction(Document);
                createPart.Start("NewTransactionForCreatingRebarsBoundingBox");
                var created = PartsCreator.CreatePart(cuboid.Cuboid, insertionPoint, Transform.Identity, Document, Visibility, cuboid.Parameter, true);
                createPart.Commit();
                toReturn.AddRange(created.CreatedIds);
            }
            return toReturn;
        }
        private void AddBoundingBox(BoundingBoxXYZ bb, FamilyParameter partParam)
        {
            // Parts without a parameter share the key "0", and parts with the same parameter share
            // one box.
            string key = "0";
            if(partParam != null)
                key = partParam.Id.ToString();

            if (this.BoundingBoxes.ContainsKey(key))
            {
                // RebarsBB is a struct, so the indexer returns a copy; the merged copy must be
                // written back, or the stored box stays unchanged.
                var cuboid = this.BoundingBoxes[key];
                cuboid.BB = Merge(cuboid.BB, bb);
                this.BoundingBoxes[key] = cuboid;
            }                 
            else
                this.BoundingBoxes[key] = new RebarsBB
                {
                    BB = bb,
                    Parameter = partParam
                };
        }

        private BoundingBoxXYZ Merge(BoundingBoxXYZ first, BoundingBoxXYZ second)
        {
            return new BoundingBoxXYZ()
            {
                Min = new XYZ(Math.Min(first.Min.X, second.Min.X), Math.Min(first.Min.Y, second.Min.Y), Math.Min(first.Min.Z, second.Min.Z)),
                Max = new XYZ(Math.Max(first.Max.X, second.Max.X), Math.Max(first.Max.Y, second.Max.Y), Math.Max(first.Max.Z, second.Max.Z))
            };
        }

        public bool AddPartBoundingBox(Component part)
        {
            // Only rebars whose UseRebarFunction is false are gathered into a box.
            if (part.Type != ComponentType.Rebar)
                return false;

            return !((Rebar)part).UseRebarFunction;
        }
    }
}
