/*
 * Anchor-head data of a rebar; diameter, width and height start at 0.0, while side and length
 * start null.
 */
namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class AnchorHead
    {
        public string type { get; set; }
        public string side { get; set; } = null;
        public double? length { get; set; } = null;
        public double? diameter { get; set; } = 0.0;
        public double? width { get; set; } = 0.0;
        public double? height { get; set; } = 0.0;
    }
}
