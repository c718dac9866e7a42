/*
 * Declares seven component kinds. Cuboid is listed first, so it has the value zero and is the
 * default.
 */
namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    public enum ComponentType
    {
        Cuboid,
        Revolution,
        Rebar,
        Extrusion,
        Loft,
        Line,
        FreeRotation
    }
}
