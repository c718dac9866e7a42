/*
 * Declares what every geometry object exposes: a class, a component type, a name, and a Create
 * call that builds the geometry at an insertion point.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;

using Tekla.Common.Geometry;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
    public interface BaseObjectInterface
    {
        string Class { get; set; }
        ComponentType Type { get; set; }
        string Name { get; set; }
        bool Create(Vector3 InsertionPoint);
    }
}
