/*
 * Connects Bim components to the geometry objects built from them. AddCutouts turns a component's
 * cutout list into cutout objects on the parent, and GetModelObject returns the Tekla model object
 * that a built geometry object holds.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects;
using Tekla.Structures.Model;

using Tekla.Structures.Geometry3d;
using System.Linq;
using MtVector3 = Tekla.Structures.Geometry3d.Vector;
using Component = Meldator.Bim2.Common.Models.ProductModel.Bim.Part.Component;

namespace Meldator.Bim2.Tekla.GeometryParser.Extensions
{
    public static class GeometryExtensions
    {
        public static void AddCutouts(this BaseObject baseObject, Component component, Matrix rotations)
        {
            // A null Cutout list adds nothing. Cutouts that GetCutoutObject cannot map come back
            // null and are skipped, so Cutouts receives only the objects that were built.
            if (component.Cutout != null)
            {
                foreach (var cutout in component.Cutout)
                {
                    var cutoutobject = cutout.GetCutoutObject(baseObject, rotations);
                    if (cutoutobject != null)
                        baseObject.Cutouts.Add(cutoutobject);
                }
            }
        }

        public static ModelObject GetModelObject(this BaseObject baseObject)
        {
            switch (baseObject.Type)
            {
                case ComponentType.Cuboid:
                    return (baseObject as CuboidObject).teklaCuboid;
                case ComponentType.Revolution:
                    // Only the first Brep is returned. First throws if Create has added none, for
                    // example when the revolve has no origins.
                    return (baseObject as RevolveObject).teklaRevolves.First();
                case ComponentType.Extrusion:
                    return (baseObject as ExtrusionObject).teklaExtrusion.extrusionPart;
                default:
                    // Any other type has no model object here, so null is returned.
                    return null;
            }
        }
    }
}
