/*
 * Turns a Rebar component into plain Tekla beams rather than reinforcement objects. Create parses
 * the rebar's path bend code into segments, and SetRebarPoints turns those segments into a scaled,
 * rotated and placed point list. The point count then picks a PolyBeam3 for bent bars or a Beam3
 * for straight ones. For each origin of the rebar one part is inserted, optionally given an anchor
 * head, numbered from model attributes and collected in TeklaObjects. Points, Chamfers and
 * RebarSegments are shared state that every SetRebarPoints call rewrites, so Create must run
 * before GetContourPoints or GetTeklaPart return anything useful.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Converters.Bim;
using Meldator.Bim2.Tekla.GeometryParser.Extensions;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.ExtraObjects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using TSGeo = Tekla.Structures.Geometry3d;
using TSMO = Develoh.Bim.TS.ModelObjects;
using TDGeo = Tekla.Common.Geometry;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
    public class NonRebarObject : BaseObject, ICloneable
    {
        /// <summary>
        /// Source component; the clone made by Clone holds the same reference, so
        /// UpdateRebarBendCode affects both.
        /// </summary>
        protected Rebar Rebar;
        /// <summary>
        /// Set by Create only when the computed path has more than two points; otherwise
        /// NonSingleRebar is set instead.
        /// </summary>
        public TSMO.PolyBeam3 NonSingleRebarPoly;
        public TSMO.Beam3 NonSingleRebar;
        public string Name { get; set; } = "Rebar";
        /// <summary>
        /// Parallel to Chamfers: entry i of each describes the same path vertex when
        /// GetContourPoints pairs them.
        /// </summary>
        private List<TDGeo.Vector3> Points { get; set; } = new List<TDGeo.Vector3>();
        private List<Chamfer> Chamfers { get; set; } = new List<Chamfer>();
        public string Class { get; set; } = "1";
        public ComponentType Type { get; set; } = ComponentType.Rebar;
        public List<Part> TeklaObjects { get; set; } = new List<Part>();
        /// <summary>
        /// Filled by Create from the bend code; SetRebarPoints reads it and needs at least one
        /// segment, as Last() throws on an empty list.
        /// </summary>
        private LinkedList<RebarSegment> RebarSegments;
		public TSGeo.Matrix Rotations { get; set; } = new TSGeo.Matrix();
        public NonRebarObject(Rebar rebar, TSGeo.Matrix rotations)
        {
            Rebar = rebar;
            existingRotations = rotations;
        }
        /// <summary>
        /// The path starts at a local zero point, adds the corner of every Bent segment and ends at
        /// the last segment's end point; other segment types add no vertex. Coordinates are scaled
        /// by 1000, so a corner at X 0.25 becomes 250.
        /// </summary>
        private void SetRebarPoints(Origin origin, bool withChamfer = false)
        {
            Points = new List<TDGeo.Vector3>
            {
                new TDGeo.Vector3(0, 0, 0)
            };
            Chamfers = new List<Chamfer> { new Chamfer { Type = Chamfer.ChamferTypeEnum.CHAMFER_NONE } };
            foreach (var rebarSegment in RebarSegments)
            {
                switch (rebarSegment.Type)
                {
                    case RebarSegmentType.Bent:
                        Points.Add(new TDGeo.Vector3(rebarSegment.CornerPoint.X * 1000, rebarSegment.CornerPoint.Y * 1000, rebarSegment.CornerPoint.Z * 1000));
                        // The rounding chamfer is half the bend diameter, so a bend diameter of
                        // 0.032 gives X = 16.
                        Chamfers.Add(new Chamfer { Type = Chamfer.ChamferTypeEnum.CHAMFER_ROUNDING, X = rebarSegment.BendDiameter * 1000 * 0.5 });
                        break;
                }
            }
            var endPoint = new TDGeo.Vector3(RebarSegments.Last().EndPoint.X * 1000, RebarSegments.Last().EndPoint.Y * 1000, RebarSegments.Last().EndPoint.Z * 1000);
            Points.Add(endPoint);
            Chamfers.Add(new Chamfer { Type = Chamfer.ChamferTypeEnum.CHAMFER_NONE });
            // Drops repeated vertices, for example an end point that coincides with the last
            // corner; Chamfers is not shortened here.
            this.Points = this.Points.Distinct().ToList();
            // The order of the steps is: rotate about the local zero, translate by the origin,
            // shift by the insertion point, transform by the existing rotations, then round to two
            // decimals.
            Points = RotationHelper.ApplyRotations(origin, Points);
            Points = Points.Select(p => (p.ToPoint() + new TSGeo.Vector(origin.X, origin.Y, origin.Z)).ToVector3()).ToList();
            Points = Points.Select(p => p + InsertionPoint).ToList();
            Points = this.existingRotations.Transform(Points.Select(p => p.ToPoint()).ToList()).Select(p => p.ToVector3()).ToList();
            var roundedPoints = Points.Select(p => new TDGeo.Vector3(Math.Round(p.X, 2), Math.Round(p.Y, 2), Math.Round(p.Z, 2)));
            Points = roundedPoints.ToList();
        }
        public object Clone()
        {
            // The clone shares the same Rebar and rotations and builds its parts at once at this
            // object's insertion point.
            var cloned = new NonRebarObject(Rebar, existingRotations);
            cloned.Create(InsertionPoint);
            return cloned;
        }
        /// <summary>
        /// The bend code is parsed again on every call, so a code changed through
        /// UpdateRebarBendCode is used here. Only the point list of the last origin remains for the
        /// count test: a bar with one bend yields start, corner and end (3 points) and becomes a
        /// PolyBeam3, while a straight bar yields 2 and becomes a Beam3.
        /// </summary>
        public override bool Create(TDGeo.Vector3 insertionPoint)
        {
            this.InsertionPoint = insertionPoint;
            var result = false;

            var bendCodeConverter = new BendCodeConverter();
            bendCodeConverter.ProcessBendCode(Rebar.PathBendCode);
            this.RebarSegments = bendCodeConverter.RebarSegments;
            foreach (var origin in Rebar.Origins)
            {
                SetRebarPoints(origin.Multiply(1000), false);
            }
            if (Points.Count > 2)
            {
                CreateNonSingleRebarPoly(bendCodeConverter);
            }
            else
            {
                CreateNonSingleRebar(bendCodeConverter);
            }
            return result;
        }
        /// <summary>
        /// Builds one PolyBeam3 description and inserts it once per origin, rebuilding its contour
        /// each time with that origin's placement.
        /// </summary>
        private bool CreateNonSingleRebarPoly(BendCodeConverter bendCodeConverter)
        {
            var result = false;

            this.NonSingleRebarPoly = new TSMO.PolyBeam3
            {
                Name = this.Name,
                Profile = new global::Tekla.Structures.Model.Profile { ProfileString = "D" + (bendCodeConverter.Diameter * 1000).ToString(CultureInfo.InvariantCulture) },
                Class = MeldatorObject.HardcodedClass,
                Position = new Position { Depth = Position.DepthEnum.MIDDLE, Plane = Position.PlaneEnum.MIDDLE },
                Material = new Material() { MaterialString = MeldatorObject.HardcodedMaterial },
            };

            // Any exception from the static-data lookups is swallowed, leaving the name set in the
            // initializer.
            try
            {
                if (MeldatorObject.IsMainPart)
                {
                    this.NonSingleRebarPoly.Name = Data.StaticData.GeneralModel.Reference;
                }
                else
                {
                    this.NonSingleRebarPoly.Name = Data.StaticData.UITranslations["cad.tekla.subpart"];
                    this.NonSingleRebarPoly.Name = "Sub-assemblies MELDATOR";
                }
            }
            catch
            {
            }

            if (Data.StaticData.GeneralModel.Type.Contains("DURA"))
            {
                this.NonSingleRebarPoly.Material.MaterialString = MeldatorObject.HardcodedMaterial;
            }

            foreach (var origin in Rebar.Origins)
            {
                SetRebarPoints(origin.Multiply(1000), true);

                this.NonSingleRebarPoly.Points = GetContourPoints();
                var originMatrix = RotationHelper.GetOriginMatrix(origin);
                // Rotations is applied on top of the origin's own matrix before it is handed to
                // the anchor head.
                originMatrix = RotationHelper.Multiply(Rotations, originMatrix);
                if (Rebar.AnchorHead != null)
                {
                    try
                    {
                        // A failing anchor head is ignored so the bar itself is still inserted.
                        new AnchorHeadObject().CreateAnchorHead(Rebar, originMatrix, existingRotations, InsertionPoint, bendCodeConverter);
                    }
                    catch
                    {
                    }
                }

                CreateNumberingSeriesPoly();

                result = this.NonSingleRebarPoly.Insert();
                this.TeklaObjects.Add(NonSingleRebarPoly.GetTeklaPart());
                // After the first insertion the name switches to the sub-part name, so later
                // origins of the same object are named as sub-assemblies.
                this.NonSingleRebarPoly.Name = Data.StaticData.UITranslations["cad.tekla.subpart"];
                this.NonSingleRebarPoly.Name = "Sub-assemblies MELDATOR";
            }
            return result;
        }
        /// <summary>
        /// Pairs each point with the chamfer at the same index. Chamfers always gets one entry per
        /// vertex added before Distinct, and Distinct only shrinks Points, so the index stays in
        /// range.
        /// </summary>
        public List<Tuple<TDGeo.Vector3, Chamfer>> GetContourPoints()
        {
            List<Tuple<TDGeo.Vector3, Chamfer>> contourChamfers = new List<Tuple<TDGeo.Vector3, Chamfer>>();
            for (int i = 0; i < Points.Count; i++)
            {
                contourChamfers.Add(new Tuple<TDGeo.Vector3, Chamfer>(Points[i], Chamfers[i]));
            }
            return contourChamfers;
        }
        /// <summary>
        /// Straight-bar counterpart of CreateNonSingleRebarPoly; Create routes here only when at
        /// most two points remain, and Points[1] needs at least two distinct points.
        /// </summary>
        private bool CreateNonSingleRebar(BendCodeConverter bendCodeConverter)
        {
            var result = false;

            this.NonSingleRebar = new TSMO.Beam3
            {
                Name = this.Name,
                Profile = new global::Tekla.Structures.Model.Profile { ProfileString = "D" + (bendCodeConverter.Diameter * 1000).ToString(CultureInfo.InvariantCulture) },
                Class = MeldatorObject.HardcodedClass,
                Position = new Position { Depth = Position.DepthEnum.MIDDLE, Plane = Position.PlaneEnum.MIDDLE },
                Material = new Material() { MaterialString = MeldatorObject.HardcodedMaterial },
            };

            try
            {
                if (MeldatorObject.IsMainPart)
                {
                    this.NonSingleRebar.Name = Data.StaticData.GeneralModel.Reference;
                }
                else
                {
                    this.NonSingleRebar.Name = Data.StaticData.UITranslations["cad.tekla.subpart"];
                    this.NonSingleRebar.Name = "Sub-assemblies MELDATOR";
                }
            }
            catch
            {
            }

            if (Data.StaticData.GeneralModel.Type.Contains("DURA"))
            {
                this.NonSingleRebar.Material.MaterialString = MeldatorObject.HardcodedMaterial;
            }
            foreach (var origin in Rebar.Origins)
            {
                SetRebarPoints(origin.Multiply(1000), false);
                this.NonSingleRebar.StartPoint = Points[0];
                this.NonSingleRebar.EndPoint = Points[1];
                var originMatrix = RotationHelper.GetOriginMatrix(origin);
                originMatrix = RotationHelper.Multiply(Rotations, originMatrix);
                if (Rebar.AnchorHead != null)
                {
                    try
                    {
                        new AnchorHeadObject().CreateAnchorHead(Rebar, originMatrix, existingRotations, InsertionPoint, bendCodeConverter);
                    }
                    catch
                    {
                    }
                }

                CreateNumberingSeries();

                result = this.NonSingleRebar.Insert();
                this.TeklaObjects.Add(NonSingleRebar.GetTeklaPart());
                this.NonSingleRebar.Name = Data.StaticData.UITranslations["cad.tekla.subpart"];
                this.NonSingleRebar.Name = "Sub-assemblies MELDATOR";
            }
            return result;
        }
        /// <summary>
        /// PartPrefix is applied first and PartStartNumber, when present, overrides it. For
        /// example, 5 and 20 give 20, and 5 alone gives 5. A value that is not a boxed int, such as
        /// a string, is ignored. A start number left at 0 is raised to 1.
        /// </summary>
        private void CreateNumberingSeries()
        {
            this.NonSingleRebar.GetTeklaPart().PartNumber = AssemblyCreator.CreatePartNumbering();

            var partPrefixFromModel = Data.StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartPrefix");
            if (partPrefixFromModel?.Value is int partPrefixValue)
            {
                this.NonSingleRebar.GetTeklaPart().PartNumber.StartNumber = partPrefixValue;
            }

            var partStartNumberFromModel = Data.StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartStartNumber");
            if (partStartNumberFromModel?.Value is int partStartNumberValue)
            {
                this.NonSingleRebar.GetTeklaPart().PartNumber.StartNumber = partStartNumberValue;
            }
            if (this.NonSingleRebar.GetTeklaPart().PartNumber.StartNumber == 0)
            {
                this.NonSingleRebar.GetTeklaPart().PartNumber.StartNumber = 1;
            }
        }

        /// <summary>
        /// Same numbering rules as CreateNumberingSeries, applied to the polybeam part.
        /// </summary>
        private void CreateNumberingSeriesPoly()
        {
            this.NonSingleRebarPoly.GetTeklaPart().PartNumber = AssemblyCreator.CreatePartNumbering();

            var partPrefixFromModel = Data.StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartPrefix");
            if (partPrefixFromModel?.Value is int partPrefixValue)
            {
                this.NonSingleRebarPoly.GetTeklaPart().PartNumber.StartNumber = partPrefixValue;
            }

            var partStartNumberFromModel = Data.StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartStartNumber");
            if (partStartNumberFromModel?.Value is int partStartNumberValue)
            {
                this.NonSingleRebarPoly.GetTeklaPart().PartNumber.StartNumber = partStartNumberValue;
            }
            if (this.NonSingleRebarPoly.GetTeklaPart().PartNumber.StartNumber == 0)
            {
                this.NonSingleRebarPoly.GetTeklaPart().PartNumber.StartNumber = 1;
            }
        }
        /// <summary>
        /// These overloads place this bar at another object's insertion point; they do not use any
        /// other data from that object.
        /// </summary>
        public bool Create(CuboidObject cuboidObject)
        {
            return Create(cuboidObject.InsertionPoint);
        }

        public bool Create(ExtrusionObject extrusionObject)
        {
            return Create(extrusionObject.InsertionPoint);
        }

        public bool Create(BaseObject baseObject)
        {
            return Create(baseObject.InsertionPoint);
        }
        /// <summary>
        /// Takes effect on the next Create, which reparses the code.
        /// </summary>
        public void UpdateRebarBendCode(string bendCode)
        {
            Rebar.PathBendCode = bendCode;
        }

        /// <summary>
        /// Uses the same point-count test as Create, so it returns the kind of part Create built;
        /// before any Create the point list is empty and NonSingleRebar is still null.
        /// </summary>
        internal Part GetTeklaPart()
        {
            if (Points.Count > 2)
            {
                return NonSingleRebarPoly.GetTeklaPart();
            }
            else 
            {
                return NonSingleRebar.GetTeklaPart();
            }
        }
    }
}
