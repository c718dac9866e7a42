/*
 * Turns one part component into the cutout object that cuts its shape from a parent geometry
 * object, choosing the cutout class from the component's Type.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects;
using Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.Cutouts;

using Tekla.Structures.Geometry3d;
using MtVector3 = Tekla.Structures.Geometry3d.Vector;

namespace Meldator.Bim2.Tekla.GeometryParser.Extensions
{
    public static class ComponentExtensions
    {
        public static BaseObject GetCutoutObject(this Component component, BaseObject fatherObject, Matrix rotations)
        {
            // The component is cast with as to the class that matches its Type, so a mismatch
            // hands null to the cutout constructor. Types other than cuboid, revolution and
            // extrusion return null, and AddCutouts skips those.
            switch (component.Type)
            {
                case ComponentType.Cuboid:
                    return new CuboidCutout(component as Cuboid, rotations,fatherObject);
                case ComponentType.Revolution:
                    return new RevolveCutout(component as Revolve, rotations, fatherObject);
                case ComponentType.Extrusion:
                    return new ExtrusionCutout(component as Extrusion, rotations, fatherObject);
                default:
                    return null;
            }
        }
    }
}
