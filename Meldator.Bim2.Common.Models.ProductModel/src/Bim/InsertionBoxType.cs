/*
 * Declares an enumeration whose only member, CUBOID, has the value zero and is therefore also the
 * default.
 */
namespace Meldator.Bim2.Common.Models.ProductModel.Bim
{
    public enum InsertionBoxType
    {
        CUBOID
    }
}
