/*
 * Cuts a prism-shaped opening into a parent model object. For each origin of the extrusion, Create
 * takes the profile points and shifts their Y values toward the path end. It then places them
 * through the extrusion origin's rotations and offset, then FatherOrigin's, then the insertion
 * point and finally the stored rotation matrix. The resulting temporary extrusion is inserted. If
 * that succeeds, it becomes the operative part of a BooleanPart on FatherObject's model object and
 * is deleted.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.GeometryParser.Extensions;
using System;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Develoh.Bim.TS.ModelObjects;
using Tekla.Structures.Model;
using System.Linq;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects;
using Meldator.Bim2.Tekla.GeometryParser;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Cutouts
{
    internal class ExtrusionCutout : BaseObject, ICloneable
    {
        public BaseObject FatherObject { get; set; }
        protected Extrusion Extrusion { get; set; }

        public Extrusion3 teklaExtrusion { get; set; }

        /// <summary>
        /// FatherOrigin is read for every origin in Create, so it has to be set before Create is
        /// called; the constructor does not set it.
        /// </summary>
        public Origin FatherOrigin { get; set; }

        public ExtrusionCutout(Extrusion extrusion, global::Tekla.Structures.Geometry3d.Matrix rotations, BaseObject fatherObject)
        {  
            Type = ComponentType.Extrusion;
            Name = "MeldatorObjectNotListed";
            Extrusion = extrusion;
            Class = "BlOpCl";
            FatherObject = fatherObject;
            existingRotations = rotations;
        }

        public override bool Create(Vector3 insertionPoint)
        {
            InsertionPoint = insertionPoint;
            // do each time for all origins, as TeklaStructures only supports single insertion
            foreach (var origin in Extrusion.Origins)
            {
                {

                    teklaExtrusion = new Extrusion3();
                    teklaExtrusion.Name = Name;
                    teklaExtrusion.Class = Class;
                    teklaExtrusion.Material.MaterialString = "Steel_Undefined";
                    teklaExtrusion.Points = PointsHelper.GetPointsFromProfile(Extrusion.Profile);
                    teklaExtrusion.Position.Depth = Position.DepthEnum.FRONT;
                    // This is the path end's Y in millimetres. Each profile point's Y becomes the
                    // mean of its own Y and this value, so with a path ending at Y = 0.3 m a point
                    // at Y = 40 moves to (40 + 300) / 2 = 170.
                    var extrDimension = (double)Extrusion.Path.Last().Y * 1000;
                    teklaExtrusion.Points = teklaExtrusion.Points.Select(p => new Vector3(p.X, (p.Y + extrDimension) / 2, p.Z)).ToList();

                    // add origin
                    teklaExtrusion.Points = RotationHelper.ApplyRotations(origin, teklaExtrusion.Points)
                        .Select(p => p + new Vector3(origin.X, origin.Y, origin.Z) * 1000)
                        .ToList();

                    // The parent origin is applied after the extrusion's own origin, so its
                    // rotation also turns that offset.
                    teklaExtrusion.Points = RotationHelper.ApplyRotations(FatherOrigin, teklaExtrusion.Points)
                        .Select(p => p + new Vector3(FatherOrigin.X, FatherOrigin.Y, FatherOrigin.Z) * 1000)
                        .ToList();

                    // add insertion point
                    teklaExtrusion.Points = teklaExtrusion.Points.Select(p => p + insertionPoint).ToList();

                    // apply additional rotations
                    teklaExtrusion.Points = existingRotations.Transform(teklaExtrusion.Points.Select(p => p.ToPoint()).ToList())
                        .Select(p => p.ToVector3())
                        .ToList();

                    var lowerPoint = Extrusion.Path.First();
                    var upperPoint = Extrusion.Path.Last();
                    var pointsList = new Segment3(new Vector3(lowerPoint.X, lowerPoint.Y, lowerPoint.Z) * 1000 + InsertionPoint,
                        new Vector3(upperPoint.X, upperPoint.Y, upperPoint.Z) * 1000 + InsertionPoint);

                    teklaExtrusion.Profile.ProfileString = "10";
                    teklaExtrusion.Position.Depth = Position.DepthEnum.MIDDLE;
                    var isInserted = teklaExtrusion.Insert();

                    // If the temporary extrusion cannot be inserted, no cut is made for this
                    // origin and the loop goes on to the next.
                    if (isInserted)
                    {
                        var booleanPart = new BooleanPart();
                        booleanPart.Father = FatherObject.GetModelObject();
                        // The cut uses the model part held by the wrapper, and deleting the
                        // temporary extrusion afterwards leaves the cut on the father.
                        booleanPart.SetOperativePart(teklaExtrusion.extrusionPart);
                        isInserted = booleanPart.Insert();
                        teklaExtrusion.Delete();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the clone as object. The clone receives the same extrusion, rotations and father
        /// and inserts its own cuts at this cutout's insertion point.
        /// </summary>
        public new object Clone()
        {
            var cloned = new ExtrusionCutout(Extrusion, existingRotations, FatherObject);
            cloned.Create(InsertionPoint);
            return cloned;
        }
    }
}
