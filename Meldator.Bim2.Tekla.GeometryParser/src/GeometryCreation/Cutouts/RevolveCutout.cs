/*
 * Cuts a rotation-shaped opening into a parent model object. For each origin of the revolve,
 * Create places a short axis through the origin's rotations and offset, the stored rotation matrix
 * and then the insertion point. It builds a Brep shape from the profile around that axis and uses
 * it as the operative part of a BooleanPart on FatherObject's model object before deleting it.
 * Create returns true once all origins are handled, also for an empty origin list.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes;
using Meldator.Bim2.Tekla.GeometryParser.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using System.Runtime.CompilerServices;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Cutouts
{
    internal class RevolveCutout : BaseObject, ICloneable
    {
        public BaseObject FatherObject { get; set; }
        /// <summary>
        /// Create stores the insertion point here and Clone reads it back.
        /// </summary>
        public Vector3 InsertionPoint { get; set; }

        protected Revolve Revolve { get; set; }
        public Brep teklaRevolve { get; set; }


        public RevolveCutout(Revolve revolve, global::Tekla.Structures.Geometry3d.Matrix rotations, BaseObject fatherObject)
        {
            Type = ComponentType.Revolution;
            Name = "MeldatorObjectNotListed";
            Revolve = revolve;
            Class = "BlOpCl";
            FatherObject = fatherObject;
            existingRotations = rotations;
        }
        public override bool Create(Vector3 insertionPoint)
        {
            InsertionPoint = insertionPoint;
            // do each time for all origins, as TeklaStructures only supports single insertion
            foreach (var origin in Revolve.Origins)
            {
                {
                    var revolveShape = new RevolveShape();
                    // The two points fix the revolve axis: the local origin and a point 10 mm
                    // along X. The additional rotations are applied to both once they are placed.
                    var axisStart = new Vector3();
                    var axisEnd = axisStart + new Vector3(10, 0, 0);
                    List<Vector3> axisPoints = new List<Vector3> { axisStart, axisEnd };
                    axisPoints = RotationHelper.ApplyRotations(origin, axisPoints);
                    axisPoints = axisPoints.Select(p => p + new Vector3(origin.X, origin.Y, origin.Z) * 1000).ToList();
                    // Unlike the cuboid and extrusion cutouts, the matrix is applied before the
                    // insertion point is added, so the axis turns about its origin-relative
                    // position and is then moved into place.
                    axisPoints = existingRotations.Transform(axisPoints.Select(p => p.ToPoint()).ToList()).Select(p => p.ToVector3()).ToList();
                    axisPoints = axisPoints.Select(p => p + insertionPoint).ToList();
                    axisStart = axisPoints[0];
                    axisEnd = axisPoints[1];

                    var revolveDimensions = StaticData.GeneralModel.Geometry.Data;
                    var revolveType = "X";
                    var anchors = "";
                    // When the general model's geometry data has an anchors entry, the first
                    // comma-separated fragment of its text that contains "type" is stripped of
                    // that key, quotes, a line break and the separator; otherwise revolveType
                    // stays "X".
                    if (revolveDimensions.ContainsKey("anchors"))
                    {
                        anchors = revolveDimensions["anchors"].ToString().Split(',').FirstOrDefault(x => x.Contains("type"));
                        if (anchors != null)
                        {
                            revolveType = anchors.Replace("type", "").Replace("\"", "").Replace("{\r\n", "").Replace("  : ", "");
                        }
                    }

                    // The shape name carries a 64-character hash of the profile serialized as
                    // JSON, so revolves with identical profiles get identical shape names.
                    var hash = DataHashCreator.Create64CharHash(Newtonsoft.Json.JsonConvert.SerializeObject(Revolve.Profile));
                    revolveShape.CreateBrepShape(Revolve.Profile, axisStart, axisEnd, "MeldatorShape_" + hash);
                    // Each origin's shape makes its own boolean cut.
                    teklaRevolve = revolveShape.Shape;
                    var booleanPart = new BooleanPart();
                    booleanPart.Father = FatherObject.GetModelObject();
                    booleanPart.SetOperativePart(teklaRevolve);
                    booleanPart.Insert();
                    // The shape is deleted only after the boolean part has been inserted, which
                    // keeps the cut on the father.
                    teklaRevolve.Delete();
                }
            }
            return true;
        }
        /// <summary>
        /// The clone gets the same revolve, rotations and father and immediately inserts its own
        /// cuts at this cutout's insertion point.
        /// </summary>
        public new RevolveCutout Clone()
        {
            var cloned = new RevolveCutout(Revolve, existingRotations, FatherObject);
            cloned.Create(InsertionPoint);
            return cloned;
        }
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
