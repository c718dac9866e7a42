/*
 * Turns a rebar model component, described by a bend code, into swept Revit solids, with an
 * optional anchor head. Create parses the bend code with BendCodeConverter into segments, a
 * diameter, an end point and an end angle. It drops the leading segments before the first arc and
 * turns the rest into a sweep path and a circular profile. CreateSweepRebar then sweeps that
 * profile once per origin and applies the origin transform and the insertion rotation. When the
 * rebar has an anchor head, it also builds the head through PartsCreator. Unlike the other parts,
 * rebar geometry is placed whatever MainObject is.
 */
using Autodesk.Revit.DB;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Converters.Bim;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Converter;
using Meldator.Bim2.Revit.GeometryParser.GeometryCreation.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Meldator.Bim2.Revit.GeometryParser.GeometryCreation.BaseObjects
{
    public class RebarObject:BaseObject
    {
        Document Document { get; set; }

        public double Diameter { get; set; }
        protected Rebar Rebar { get; set; }

       /// <summary>
       /// End point and end angle of the bar, taken from the bend code; they place an anchor head
       /// at the bar's end.
       /// </summary>
       protected Point3D EndPoint { get; set; }
       protected double EndAngle { get; set; }

        public List<Component> RebarParts { get; set; }
        /// <summary>
        /// Ordered segments, kept in a linked list so that leading ones can be removed from the
        /// front.
        /// </summary>
        public LinkedList<RebarSegment> RebarSegments { get; set; }
        public CurveLoop SweepPathCurveLoop { get; set; }
        public CurveLoop SweepProfileCurveLoop { get; set; }
        public override ComponentType Type { get { return ComponentType.Rebar; } }
        public override string Name { get; set; } = "Rebar";
        public RebarObject(Rebar rebar, Document document)
        {
            Rebar = rebar;
            Document = document;
        }

        void SetRebarPoints(Origin origin)
        {
            //Reset point list to only accept unique points
            var rebarLocations = new List<XYZ> { new XYZ(0, 0, 0) };
            
            var bendingCodeSegmentCount = 0;

            foreach (var rebarSegment in RebarSegments)
            {
                switch (rebarSegment.Type)
                {
                    case RebarSegmentType.Line:
                        rebarLocations.Add(new XYZ(
                            rebarSegment.StartPoint.X,
                            rebarSegment.StartPoint.Y,
                            rebarSegment.StartPoint.Z));

                        rebarLocations.Add(new XYZ(
                            rebarSegment.CornerPoint.X,
                            rebarSegment.CornerPoint.Y,
                            rebarSegment.CornerPoint.Z));
                        bendingCodeSegmentCount++;
                        break;
                    case RebarSegmentType.Arc:
                        // Arc segments contribute only their StartPoint.
                        var arcMiddle = new XYZ(
                            rebarSegment.StartPoint.X,
                            rebarSegment.StartPoint.Y,
                            rebarSegment.StartPoint.Z);
                        rebarLocations.Add(arcMiddle);

                        bendingCodeSegmentCount++;
                        break;
                }
            }

            // The last segment's end point closes the list; RebarSegments must not be empty, or
            // Last throws.
            var lastRebarSegmentEndPoint = new XYZ(
                RebarSegments.Last().EndPoint.X,
                RebarSegments.Last().EndPoint.Y,
                RebarSegments.Last().EndPoint.Z);

            rebarLocations.Add(lastRebarSegmentEndPoint);

            rebarLocations = rebarLocations.Distinct().ToList();

            // Rotations apply in list order, each to the previous result; the null-forgiving
            // operator assumes the origin carries a rotation list.
            foreach (var rotation in origin.Rotations!)
            {
                var rX = Transform.CreateRotation(new XYZ(0, 0, 1), -rotation.Alpha);
                var rY = Transform.CreateRotation(new XYZ(1, 0, 1), rotation.Beta);
                var rZ = Transform.CreateRotation(new XYZ(0, 1, 0), rotation.Gamma);
                var combinedRotation = rX * rY * rZ;

                rebarLocations = rebarLocations.Select(p => combinedRotation.OfPoint(p)).ToList();
            }

            // The origin position and then the insertion point are added after rotating, so the
            // rotations turn the points about the local zero.
            rebarLocations = rebarLocations.Select(p => p + new XYZ(origin.X, origin.Y, origin.Z) + InsertionPoint).ToList();

            // Rounds each coordinate to two decimals; for example, 1.23456 becomes 1.23.
            rebarLocations = rebarLocations.Select(p =>
                new XYZ(Math.Round(p.X, 2), Math.Round(p.Y, 2), Math.Round(p.Z, 2))).ToList();
        }

        public object Clone()
        {
            return null;
        }

        public override bool Create(XYZ insertionPoint, Transform insertionRotation, FamilyElementVisibility visibility, FamilyParameter customVisParam, bool MainObject = true)
        {
            InsertionPoint = insertionPoint;
            InsertionRotation = insertionRotation;

            LOGVisibility = visibility;
            Cutouts = Rebar.Cutout;
            Origins = Rebar.Origins;

            var mainObject = false;

            var bendCodeConverter = new BendCodeConverter();
            // Must run before the fields below are read, since the converter fills them while it
            // processes the code.
            bendCodeConverter.ProcessBendCode(Rebar.PathBendCode);

            RebarSegments = bendCodeConverter.RebarSegments;
            RebarParts = bendCodeConverter.RebarParts;
            Diameter = bendCodeConverter.Diameter;
            EndPoint = bendCodeConverter.EndPoint;
            EndAngle = bendCodeConverter.EndAngle;

            // Entferne alle Elemente, bis das erste Element mit Type = 1 ist
            while (RebarSegments.Any(x => x.Type == RebarSegmentType.Arc) && RebarSegments.ElementAt(0).Type != RebarSegmentType.Arc)
            {
                // Example: Line, Line, Arc, Line becomes Arc, Line; a bar with no arc keeps all
                // its segments, because the Any check stops the loop at once.
                RebarSegments.RemoveFirst();
            }

            // Built from the trimmed list, so the dropped leading lines are not part of the swept
            // bar.
            SweepPathCurveLoop = BendPathConverter.ToCurveLoop(RebarSegments);

            // The profile is a circle of half the diameter placed on the first remaining segment,
            // which is an arc after the loop above, or the first line of a bar without arcs.
            SweepProfileCurveLoop = BendPathConverter.GetSweepProfile(RebarSegments.ElementAt(0), bendCodeConverter.Diameter / 2);

            // Called whatever MainObject is, so rebar geometry is always placed, including when it
            // is built as a cutout.
            CreateSweepRebar(customVisParam);
            return mainObject;
        }

        public override Solid CreateSolid(Origin origin)
        {
            return null;
        }

        /// <summary>
        /// Reuses another rebar object's insertion point and rotation and always places the result.
        /// </summary>
        public bool Create(RebarObject rebarObject, FamilyElementVisibility visibility, FamilyParameter customVisParam)
        {
            return Create( rebarObject.InsertionPoint, rebarObject.InsertionRotation, visibility, customVisParam, true);
        }

        void CreateSweepRebar(FamilyParameter customVisParam)
        {
            if (!Document.IsFamilyDocument)
            {
                throw new Exception("Please open a Family document before invoking this command.");
            }

            if (Origins == null)
            {
                Origins = new List<Origin> { new Origin() };
            }

            foreach (var origin in Origins)
            {
                // Every origin uses the same path and profile; placement differs only through the
                // transforms below.
                IList<CurveLoop> profiles = new List<CurveLoop> { SweepProfileCurveLoop };
                // The zeros attach the profile to the first curve of the path at parameter 0.
                var creatorAlgorithm = GeometryCreationUtilities.CreateSweptGeometry(
                    SweepPathCurveLoop,
                    0,
                    0,
                    profiles);

                // Kept in a variable because the anchor head below reuses it.
                var transform = TransformHelper.GetOriginTransformation(origin);
                    creatorAlgorithm = SolidUtils.CreateTransformed(creatorAlgorithm,
                        transform);

                creatorAlgorithm = SolidUtils.CreateTransformed(creatorAlgorithm, InsertionRotation);

                var createdElement = FreeFormElement.Create(Document, creatorAlgorithm);

                if (createdElement == null)
                {
                    throw new Exception("Create new FreeFormElement failed.");
                }

                if (LOGVisibility != null)
                {
                    createdElement.SetVisibility(LOGVisibility);
                }

                if (customVisParam != null)
                {
                    var param = createdElement.get_Parameter(BuiltInParameter.IS_VISIBLE_PARAM);
                    Document.FamilyManager.AssociateElementParameterToFamilyParameter(param, customVisParam);
                }

                if (Rebar.AnchorHead is not null)
                {
                    // Combines the insertion rotation with the origin transform so the head
                    // follows the same placement as the bar.
                    var totalRotation = InsertionRotation.Multiply(transform);

                    if (Rebar.IsAnchorHeadPositionEnd)
                    {
                        // At the bar's end, the head gets a quarter turn as its first rotation
                        // angle and EndAngle as its third, and is then moved to EndPoint.
                        var rotations = new List<Rotation> { new Rotation(Math.PI / 2, 0, 0), new Rotation(0,0,EndAngle) };

                        var originRotation = TransformHelper.GetOriginTransformation(new Origin(
                            EndPoint!.X,
                            EndPoint!.Y,
                            EndPoint!.Z,
                            rotations));
                        totalRotation = totalRotation.Multiply(originRotation);
                    }

                    // The head is created as a main object, so its elements are placed and their
                    // ids merged into this rebar's CreatedIds.
                    var component = PartsCreator.CreatePart(Rebar.AnchorHead,
                            InsertionPoint,
                            totalRotation,
                            Document,
                            LOGVisibility, 
                            customVisParam,
                            true);

                    CreatedIds.AddRange(component.CreatedIds);

                }

                CreatedIds.Add(createdElement.Id);

            }
        }

        /// <summary>
        /// Only changes the source component; the new bend code takes effect on the next call to
        /// Create.
        /// </summary>
        public void UpdateRebarBendCode(string bendCode)
        {
            Rebar.PathBendCode = bendCode;
        }
    }
}
