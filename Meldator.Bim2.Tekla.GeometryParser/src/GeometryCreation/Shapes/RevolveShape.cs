/*
 * Builds a revolved solid from a profile and places it in the Tekla model. The profile is
 * converted into a faceted polyhedron, registered once in the shape catalog under the profile
 * name, and then inserted as a Brep part between the start and end points that refers to that
 * shape by name. The part's material, class, position, name and numbering come from shared static
 * settings and attributes. A catalog lookup that finds the name skips the shape insert, so any
 * existing shape of that name is reused as it stands.
 */
using System.Collections.Generic;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;
using Tekla.Structures.Model;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Tekla.Structures.Catalogs;
using System;
using Meldator.Bim2.Tekla.Data;
using System.Linq;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Shapes
{
    public class RevolveShape
    {
        #region VARIABLES
        public global::Tekla.Structures.Model.Brep Shape { get; set; }

        #endregion

        #region MAIN METHODES
        public void CreateBrepShape(List<ProfilePoint> profile, global::Tekla.Common.Geometry.Vector3 startPoint, global::Tekla.Common.Geometry.Vector3 endPoint, string profilename)
        {
            RevolveProfileConverter profileConverter = new RevolveProfileConverter();
            profileConverter.CreatePolyhedronData(profile);
            
            // The empty dictionary gives the faceted Brep no inner loops, so each face is only its
            // outer index ring.
            FacetedBrep fb = new FacetedBrep(profileConverter.Vertices.Select(x => x.ToVector()).ToArray(), profileConverter.Faces.ToArray(), new Dictionary<int, int[][]>());
            ShapeCatalogHandler catalogHandler = new ShapeCatalogHandler();
            // The handler reads the catalog when it is constructed, so a new one here sees the
            // shapes present at this call.
            if (!catalogHandler.ShapeExists(profilename))
            {
                CreateShape(profilename, fb);
            }
            CreateBrep(profilename, startPoint, endPoint);
        }

        #endregion

        #region HELPER METHODS
        private bool brepexists(FacetedBrep brep)
        {
            return true;
        }

        private bool CreateShape(string profileName, FacetedBrep brep)
        {
            bool success = false;
            ShapeItem shapeItem = new ShapeItem()
            {
                Name = profileName,
                ShapeFacetedBrep = brep,
                UpAxis = ShapeUpAxis.Z_Axis
            };
            // Any exception from the catalog insert is swallowed and reported as false.
            // CreateBrepShape ignores that result and still inserts the part.
            try
            {
                success = shapeItem.Insert();
            }
            catch
            {

            }
            return success;
        }

        private bool CreateBrep(string profileName, global::Tekla.Common.Geometry.Vector3 startPoint, global::Tekla.Common.Geometry.Vector3 endPoint)
        {
            // RotationOffset is 180 minus the model insertion rotation angle, so an angle of 30
            // gives 150.
            Brep brep = new Brep()
            {
                StartPoint = startPoint.ToPoint(),
                EndPoint = endPoint.ToPoint(),
                Profile =
                {
                    ProfileString = profileName
                },
                Material =
                {
                    MaterialString = MeldatorObject.HardcodedMaterial
                },
                Class = MeldatorObject.HardcodedClass,
                Position =
                {
                    Rotation = Position.RotationEnum.BELOW,
                    Depth = Position.DepthEnum.MIDDLE,
                    Plane = Position.PlaneEnum.MIDDLE,
                    RotationOffset = (180 - StaticData.BimModel.InsertionPoint.RotationAngle),
                },
            };
            Shape = brep;
            // The main part takes the model reference as its name, and every other part gets a
            // fixed sub-assembly name.
            if (MeldatorObject.IsMainPart)
            {
                brep.Name = StaticData.GeneralModel.Reference;
            }
            else
            {
                brep.Name = StaticData.UITranslations["cad.tekla.subpart"];
                brep.Name = "Sub-assemblies MELDATOR";
            }

            CreateNumberingSeries(brep);
            return brep.Insert();
        }

        /// <summary>
        /// The panel's numbering applies unless PartPrefix gives the prefix or PartStartNumber the
        /// start number.
        /// </summary>
        private void CreateNumberingSeries(Brep brep)
        {
            brep.PartNumber = BaseObjects.AssemblyCreator.CreatePartNumbering();
            // The prefix attribute is converted with ToString whatever its type, while the start
            // number below is used only when it is a boxed int. A string such as "5" is therefore
            // ignored.
            var pref = StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartPrefix")?.Value;
            if (pref != null)
            {
                brep.PartNumber.Prefix = pref.ToString();
            }

            var num = StaticData.Attributes.FirstOrDefault(x => x.Attribute.ParameterKey == "PartStartNumber")?.Value;
            if (num is int startNumberStart)
            {
                brep.PartNumber.StartNumber = (int)startNumberStart;
            }

            // A start number of zero, whether it comes from the attribute or the panel numbering,
            // is raised to 1.
            if (brep.PartNumber.StartNumber == 0)
            {
                brep.PartNumber.StartNumber = 1;
            }

        }
        #endregion
    }

    #region CLASSES
    public class ShapeCatalogHandler
    {
        /// <summary>
        /// The enumerator is created once per handler and is never reset, so its position carries
        /// over between ShapeExists calls.
        /// </summary>
        private ShapeItemEnumerator ShapeItems { get; set; }

        public ShapeCatalogHandler()
        {
            CatalogHandler catalogHandler = new CatalogHandler();
            ShapeItems = catalogHandler.GetShapeItems();

        }

        public bool ShapeExists(string name)
        {
            var names = new List<string>();
            // The loop stops at the first match. Later calls on the same handler resume after that
            // match, and after a miss they see no items, so one handler serves one lookup.
            while (ShapeItems.MoveNext())
            {
                names.Add(ShapeItems.Current.Name);
                if (ShapeItems.Current.Name == name)
                {
                    return true;
                }
            }
            var x = names.Count(n => n == name);
            return false;
        }

    }
    #endregion
}
