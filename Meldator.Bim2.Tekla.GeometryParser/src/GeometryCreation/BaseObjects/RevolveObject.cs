/*
 * Builds revolved solids as Tekla Brep shapes, one for each origin of a Revolve component. The
 * constructor stores the component and the parent transformation matrix. Create then places an
 * axis for each origin: it applies the origin's rotations, then the origin position scaled by
 * 1000, then the parent matrix, then the insertion point. Each resulting Brep is appended to
 * teklaRevolves. Clone builds a new object from the same inputs and runs Create again at the
 * stored insertion point.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.Attributes;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Tekla.Structures.Model.UI;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes;
using Tekla.Structures.Geometry3d;
using Beam = Tekla.Structures.Model.Beam;
using Meldator.Bim2.Common.Api.TranslationApi;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Cutouts;
using System;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Api.AttributeApi;

using Tekla.Structures;
using MtVector3 = Tekla.Structures.Geometry3d.Vector;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
    class RevolveObject : BaseObject, ICloneable
    {
        protected Revolve Revolve { get; set; }
        public List<Brep> teklaRevolves { get; set; } = new List<Brep>();
        public RevolveObject(Revolve revolve, Matrix rotations)
        {
            Type = ComponentType.Revolution;
            Name = "Revolve";
            try
            {
                // For a main part the name ends as the model reference, otherwise as the fixed
                // literal. If a lookup throws, the exception is swallowed and the value assigned
                // before it stays.
                Name = StaticData.GeneralModel.Reference;
                if (MeldatorObject.IsMainPart)
                {
                    Name = StaticData.GeneralModel.Reference;
                }
                else
                {
                    Name = StaticData.UITranslations["cad.tekla.subpart"];
                    Name = "Sub-assemblies MELDATOR";
                }
            }
            catch
            {
                //ignored
            }
            Revolve = revolve;
            existingRotations = rotations;
        }
        public override bool Create(Vector3 insertionPoint)
        {

            InsertionPoint = insertionPoint;
            // Each origin appends one Brep, so every call adds one entry per origin. Calling
            // Create twice leaves two sets in teklaRevolves.
            foreach (var origin in Revolve.Origins)
            {
                var shape = new RevolveShape();
                // Revolve point
                Vector3 start = new Vector3(0, 0, 0);
                // The axis starts at the local origin and runs 10 units along Y before any
                // transformation.
                Vector3 end = start + new Vector3(0, 10, 0);
                var points = new List<Vector3>() { start, end };
                // each revolve object has an origin, the start and the end point must be related to this origin
                points = RotationHelper.ApplyRotations(origin, points);
                // The offset is added after the rotations so the origin's own rotations do not
                // move it. For example, an origin X of 0.5 shifts both points by 500 along X.
                points = points.Select(p => p + new Vector3(origin.X, origin.Y, origin.Z) * 1000).ToList();
                // The points are converted to Tekla points for the parent matrix and then back.
                // The insertion point is added last, so the parent matrix never rotates it.
                points = existingRotations.Transform(points.Select(p => p.ToPoint()).ToList()).Select(p => p.ToVector3()).ToList();
                points = points.Select(p => p + insertionPoint).ToList();
                start = points[0];
                end = points[1];
                //Part mark
                var data = StaticData.GeneralModel.Geometry.Data;
                var name = "X";
                if (data.ContainsKey("anchors"))
                {
                    // Takes the first comma-separated piece of the anchors entry that contains
                    // "type" and strips the key, the quotes and the listed separators from it.
                    // When nothing matches, name stays "X".
                    var anchorTypeOption = data["anchors"].ToString().Split(',').FirstOrDefault(x => x.Contains("type"));
                    if (anchorTypeOption != null)
                    {
                        name = anchorTypeOption.Replace("type", "").Replace("\"", "").Replace("{\r\n", "").Replace("  : ", "");
                    }
                }

                // The shape name carries a hash of the serialized profile, so revolves with
                // identical profiles get the same shape name.
                string hash = DataHashCreator.Create64CharHash(Newtonsoft.Json.JsonConvert.SerializeObject(Revolve.Profile));
                shape.CreateBrepShape(Revolve.Profile, start, end, "MeldatorShape_" + hash);
                teklaRevolves.Add(shape.Shape);
            }
            // The result is false on every path, including when Breps were added.
            return false;
        }
        public RevolveObject Clone()
        {
            // The clone starts with its own empty teklaRevolves list and is built from the same
            // Revolve and rotation matrix.
            RevolveObject clone = new RevolveObject(Revolve, existingRotations);
            // The clone is built at this object's insertion point.
            clone.Create(InsertionPoint);
            return clone;
        }
        object System.ICloneable.Clone() => Clone();
    }
}
