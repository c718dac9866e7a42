/*
 * Cuts a box-shaped opening into a parent model object in Tekla Structures. For each origin of the
 * cuboid, Create converts the corner points from metres to millimetres and builds a temporary
 * rectangular beam. It places the beam through the origin's rotations and offset, the insertion
 * point and the stored rotation matrix. The beam then becomes the operative part of a BooleanPart
 * on FatherObject's model object and is deleted. Clone reuses InsertionPoint, so it only makes
 * sense after Create has run.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.GeometryParser.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects;
using Tekla.Common.Geometry;
using Tekla.Structures.Model;
using Tekla.Structures.Geometry3d;
using Cuboid = Meldator.Bim2.Common.Models.ProductModel.Bim.Part.Cuboid;
using Develoh.Bim.TS.ModelObjects;
using Meldator.Bim2.Tekla.Data;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Cutouts
{
    internal class CuboidCutout : BaseObject, ICloneable
    {
        public BaseObject FatherObject { get; set; }

        /// <summary>
        /// After Create this refers to the beam of the last origin, which has already been deleted
        /// from the model; the cut it produced stays on the father.
        /// </summary>
        public Beam3 temporaryCuboidCutout { get; set; }

        protected Cuboid Cuboid;

        public Vector3 MinPoint { get; set; }

        public Vector3 MaxPoint { get; set; }

        public CuboidCutout(Cuboid cuboid, global::Tekla.Structures.Geometry3d.Matrix rotations, BaseObject fatherObject)
        {
            Class = "BlOpCl";
            Name = "MeldatorObjectNotListed";

            Type = ComponentType.Cuboid;

            Cuboid = cuboid;
            existingRotations = rotations;
            FatherObject = fatherObject;
        }

        public override bool Create(Vector3 insertionPoint)
        {
            InsertionPoint = insertionPoint;
            double l;
            double w;
            double h;
            Vector3 lowerPoint;
            Vector3 upperPoint;
            if (Cuboid != null)
            {
                // add default model in case the origin is not here
                if (Cuboid.Origins == null)
                {
                    // A single origin at zero with no rotations makes the loop run once and leaves
                    // the box at its own coordinates.
                    Cuboid.Origins = new List<Origin> { new Origin { Rotations = new List<Rotation>(), X = 0, Y = 0, Z = 0 } };
                }

                // do each time for all origins, as TeklaStructures only supports single insertion
                foreach (var origin in Cuboid.Origins)
                {
                    // calculate points without rotations
                    MinPoint = new Vector3(Cuboid.MinPoint.X * 1000, Cuboid.MinPoint.Y * 1000, Cuboid.MinPoint.Z * 1000);
                    MaxPoint = new Vector3(Cuboid.MaxPoint.X * 1000, Cuboid.MaxPoint.Y * 1000, Cuboid.MaxPoint.Z * 1000);

                    // Sizes are in millimetres: for corners (0,0,0) and (0.2,0.5,0.1) m this gives
                    // l = 200, w = 500 and h = 100.
                    l = MaxPoint.X - MinPoint.X;
                    w = MaxPoint.Y - MinPoint.Y;
                    h = MaxPoint.Z - MinPoint.Z;

                    // get point for center on max, center on min
                    lowerPoint = new Vector3((MinPoint.X + MaxPoint.X) / 2, MinPoint.Y, MaxPoint.Z);
                    // With those corners the beam runs from (100,0,100) to (100,500,100), along Y
                    // through the X centre of the top face, so its length equals the box's Y
                    // extent.
                    upperPoint = new Vector3((MinPoint.X + MaxPoint.X) / 2, MaxPoint.Y, MaxPoint.Z);

                    // apply origin rotations
                    var list = RotationHelper.ApplyRotations(origin, new List<Vector3> { lowerPoint, upperPoint })
                        .Select(p => p + new Vector3(origin.X, origin.Y, origin.Z) * 1000)
                        .ToList();

                    // The origin offset is scaled from metres, while the insertion point is added
                    // as it is, already in millimetres.
                    lowerPoint = list.First() + InsertionPoint;
                    upperPoint = list.Last() + InsertionPoint;
                    var placedPoints = new List<Vector3> { lowerPoint, upperPoint };

                    // The matrix acts on points that are already placed, so it turns them about
                    // (0,0,0) rather than about the box.
                    var rotatedPoints = existingRotations.Transform(placedPoints.Select(p => p.ToPoint()).ToList())
                        .Select(p => p.ToVector3())
                        .ToList();

                    lowerPoint = rotatedPoints.First();
                    upperPoint = rotatedPoints.Last();
                    temporaryCuboidCutout = new Beam3(lowerPoint, upperPoint);
                    temporaryCuboidCutout.Class = MeldatorObject.HardcodedClass;
                    temporaryCuboidCutout.Material.MaterialString = "DUMMY";
                    // The profile is written as height then width, for example "100*200" for the
                    // sizes above.
                    temporaryCuboidCutout.Profile.ProfileString = h.ToString() + "*" + l.ToString();
                    temporaryCuboidCutout.Position.Rotation = Position.RotationEnum.TOP;
                    temporaryCuboidCutout.Position.Depth = Position.DepthEnum.BEHIND;
                    temporaryCuboidCutout.Position.Plane = Position.PlaneEnum.MIDDLE;

                    // Only a rotated model insertion point changes the beam's offsets: the plane
                    // offset takes the insertion point's Y and the rotation offset is the negated
                    // model angle.
                    if (StaticData.BimModel.InsertionPoint.RotationAngle != 0)
                    {
                        temporaryCuboidCutout.Position.PlaneOffset = InsertionPoint.Y;
                        temporaryCuboidCutout.Position.RotationOffset = -StaticData.BimModel.InsertionPoint.RotationAngle;
                    }

                    temporaryCuboidCutout.Name = Name;
                    // The beam must be in the model before it can serve as the operative part;
                    // deleting it after the boolean part is inserted removes the beam but keeps
                    // the cut.
                    temporaryCuboidCutout.Insert();
                    var booleanPart = new BooleanPart();
                    booleanPart.Father = FatherObject.GetModelObject();
                    booleanPart.SetOperativePart(temporaryCuboidCutout);
                    booleanPart.Insert();
                    temporaryCuboidCutout.Delete();
                }
                return true;
            }
            return false;
        }
        public new CuboidCutout Clone()
        {
            var cloned = new CuboidCutout(Cuboid, existingRotations, FatherObject);
            // The clone is created again at this cutout's insertion point, which means a second
            // boolean cut goes into the model.
            cloned.Create(InsertionPoint);
            return cloned;
        }

        /// <summary>
        /// Returns the typed clone, which has already inserted its own cut.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }
        
    }
}
