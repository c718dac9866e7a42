/*
 * Declares two rebar segment kinds. Bent is listed first, so it has the value zero and is the
 * default.
 */
namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Common
{
    public enum RebarSegmentType
    {
        Bent,
        Straight
    }
}
