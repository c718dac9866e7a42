/*
 * Turns one Cuboid description into Tekla beams. For each origin, Create scales the min and max
 * corners by 1000 and builds an axis along Y at the middle of X and the top Z. It rotates that
 * axis by the origin's rotations, shifts it by the origin and the insertion point, then transforms
 * it by the stored rotation matrix. The resulting Beam3 gets its class, material, profile,
 * position, user overrides from StaticData.Attributes and a part numbering series before it is
 * inserted. The part name is fixed in the constructor from MeldatorObject.IsMainPart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Develoh.Bim.TS.ModelObjects;
using Meldator.Bim2.Tekla.Data;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Cutouts;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
    public class CuboidObject : BaseObject, ICloneable
    {
        /// <summary>
        /// Create writes a default origin into this object when Origins is null, so copies made by
        /// Clone share that change.
        /// </summary>
        protected Cuboid Cuboid;

        /// <summary>
        /// The Tekla representation.
        /// </summary>
        public Beam3 teklaCuboid { get; set; }

        /// <summary>
        /// Tekla representation of the lower boundry of a cuboid
        /// </summary>
        public Vector3 MinPoint { get; set; }

        /// <summary>
        /// Tekla representation of the upper boundry of a cuboid
        /// </summary>
        public Vector3 MaxPoint { get; set; }

        /// <summary>
        /// The sub-part fallback is the same label AssemblyCreator.CreateAssembly passes over when
        /// it picks the assembly that carries the name. An exception while reading StaticData
        /// leaves the name as it was last set, at worst "Cuboid".
        /// </summary>
        public CuboidObject(Cuboid cuboid, Matrix rotations)
        {
            this.Type = ComponentType.Cuboid;
            this.Name = "Cuboid";
            try
            {
                if (MeldatorObject.IsMainPart)
                {
                    Name = StaticData.GeneralModel.Reference;
                }
                else
                {
                    Name = StaticData.UITranslations["cad.tekla.subpart"];
                    if (string.IsNullOrEmpty(Name))
                    {
                        Name = $"Sub-assemblies MELDATOR";
                    }
                }
            }
            catch (Exception) { }


            this.Cuboid = cuboid;
            existingRotations = rotations;
        }

        public override bool Create(Vector3 insertionPoint)
        {
            this.InsertionPoint = insertionPoint;
            // With no cuboid nothing is inserted and false is returned.
            if (Cuboid != null)
            {
                if (Cuboid.Origins == null)
                {
                    // A missing origin list becomes one zero origin with no rotations, so exactly
                    // one beam is placed at the insertion point.
                    Cuboid.Origins = new List<Origin>() { new Origin() { Rotations = new List<Rotation>(), X = 0, Y = 0, Z = 0 } };
                }
                // One beam is inserted per origin, but teklaCuboid, MinPoint and MaxPoint keep
                // only the values from the last origin.
                foreach (var origin in Cuboid.Origins)
                {
                    //Initialize Points in Z-Up
                    this.MinPoint = new Vector3(Cuboid.MinPoint.X * 1000, Cuboid.MinPoint.Y * 1000, Cuboid.MinPoint.Z * 1000);
                    this.MaxPoint = new Vector3(Cuboid.MaxPoint.X * 1000, Cuboid.MaxPoint.Y * 1000, Cuboid.MaxPoint.Z * 1000);

                    // Example: MinPoint (0,0,0) and MaxPoint (0.2,3,0.5) scale to (200,3000,500),
                    // giving lengths X 200, Y 3000 and Z 500.
                    double lengthX = this.MaxPoint.X - this.MinPoint.X;
                    double lengthY = this.MaxPoint.Y - this.MinPoint.Y;
                    double lengthZ = this.MaxPoint.Z - this.MinPoint.Z;
                    //Start, end point
                    var startPoint = new Vector3((this.MinPoint.X + this.MaxPoint.X) / 2, this.MinPoint.Y, this.MaxPoint.Z);
                    // With those corners the axis runs from (100,0,500) to (100,3000,500), so the
                    // beam length comes from Y alone.
                    var endPoint = new Vector3((this.MinPoint.X + this.MaxPoint.X) / 2, this.MaxPoint.Y, this.MaxPoint.Z);
                    //Apply rotattions to start and end point
                    List<Vector3> pointList = RotationHelper.ApplyRotations(origin, new List<Vector3>() { startPoint, endPoint });
                    // The origin offset is scaled by 1000 like the corners. It is added after the
                    // origin rotations, so those rotations turn about the cuboid's own origin.
                    pointList = pointList.Select(p => p + (new Vector3(origin.X, origin.Y, origin.Z) * 1000)).ToList();

                    //Apply position
                    startPoint = pointList.First() + this.InsertionPoint;
                    endPoint = pointList.Last() + this.InsertionPoint;
                    pointList = new List<Vector3>() { startPoint, endPoint };
                    // existingRotations is applied after the insertion point is added, so it moves
                    // the insertion point as well.
                    pointList = existingRotations.Transform(pointList.Select(p => p.ToPoint()).ToList()).Select(p => p.ToVector3()).ToList();

                    startPoint = pointList.First();
                    endPoint = pointList.Last();
                    this.teklaCuboid = new Beam3(startPoint, endPoint);

                    this.teklaCuboid.Class = MeldatorObject.HardcodedClass;
                    this.teklaCuboid.Material.MaterialString = MeldatorObject.HardcodedMaterial;
                    // The profile is Z length, then X length, so the example gives "500*200".
                    this.teklaCuboid.Profile.ProfileString = lengthZ.ToString() + "*" + lengthX.ToString();
                    this.teklaCuboid.Position.Rotation = Position.RotationEnum.TOP;
                    this.teklaCuboid.Position.Depth = Position.DepthEnum.BEHIND;
                    this.teklaCuboid.Position.Plane = Position.PlaneEnum.MIDDLE;

                    // Only a non-zero model rotation sets the plane offset to the insertion Y and
                    // the rotation offset to the negated angle.
                    if (StaticData.BimModel.InsertionPoint.RotationAngle != 0)
                    {
                        teklaCuboid.Position.PlaneOffset = this.InsertionPoint.Y;
                        teklaCuboid.Position.RotationOffset = -StaticData.BimModel.InsertionPoint.RotationAngle;
                    }

                    // Override name or class
                    this.UserOverrides();

                    this.CreateNumberingSeries();

                    // The name is copied after UserOverrides, so an OverrideName value reaches the
                    // beam, even a null one.
                    this.teklaCuboid.Name = this.Name;

                    // Insert happens only after the class, material, profile, position, name and
                    // numbering are all set.
                    this.teklaCuboid.Insert();

                    // Create sub objects that have been casted onto the cuboid 
                    CreateCutouts();
                }
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Only the main part takes overrides. Each key uses the first attribute whose ParameterKey
        /// matches, and an attribute that is present with a null value sets null.
        /// </summary>
        private void UserOverrides()
        {
            if(MeldatorObject.IsMainPart)
            {
                var overrideName = StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "OverrideName");
                if (overrideName != null)
                {
                    this.Name = overrideName.Value?.ToString();
                }
                var overrideClass = StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "OverrideClass");
                if (overrideClass != null)
                {
                    this.teklaCuboid.Class = overrideClass.Value?.ToString();
                }
                var overrideMaterial = StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "OverrideMaterial");
                if (overrideMaterial != null)
                {
                    this.teklaCuboid.Material.MaterialString = overrideMaterial.Value?.ToString();
                }
            }
        }
        private void CreateNumberingSeries()
        {
            // The base series is a prefix of "P" or the model prefix, with a start number of at
            // least 1. The attributes below may replace it.
            this.teklaCuboid.PartNumber = AssemblyCreator.CreatePartNumbering();
            var partNumberingPrefix = StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartPrefix");

            // PartPrefix sets the prefix; PartStartNumber is used only when stored as int.
            if (partNumberingPrefix?.Value != null)
            {
                this.teklaCuboid.PartNumber.Prefix = partNumberingPrefix.Value.ToString();
            }

            var partNumberingStartNumber = StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartStartNumber");
            if (partNumberingStartNumber?.Value is int startNumberPostfix)
            {
                this.teklaCuboid.PartNumber.StartNumber = startNumberPostfix;
            }

            // A PartStartNumber stored as 0 is raised to 1 here, while a negative value is kept.
            if (this.teklaCuboid.PartNumber.StartNumber == 0)
            {
                this.teklaCuboid.PartNumber.StartNumber = 1;
            }
        }
        private bool CreateCutouts()
        {
            foreach (var subPart in this.Cutouts)
            {
                if (subPart is CuboidCutout cuboidCutout)
                {
                }
                else if (subPart is ExtrusionCutout extrusionCutout)
                {
                }
                else if (subPart is RevolveCutout revolveCutout)
                {
                }
            }
            return true;
        }
        public CuboidObject Clone()
        {
            // The constructor reads StaticData again, so the copy's name follows the current
            // IsMainPart state, not this object's name.
            CuboidObject newCuboid = new CuboidObject(Cuboid, existingRotations);
            // The copy is built from the same cuboid, rotations and cutouts, and Create on it
            // inserts further beams at this object's insertion point.
            newCuboid.Cutouts = new List<BaseObject>(Cutouts);
            newCuboid.Create(InsertionPoint);
            return newCuboid;
        }
        /// <summary>
        /// The untyped Clone calls the typed Clone, so it also inserts beams.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.Clone();
        }
    }
}
