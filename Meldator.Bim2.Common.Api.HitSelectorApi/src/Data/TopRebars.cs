/*
 * Rebar data like RebarBase but without diameter, anchor head or shear angle, adding straightness
 * and variable-diameter flags; FullHitItem types top_rebars as RebarBase.
 */
namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class TopRebars
    {
        public int quantity { get; set; }
        public string material { get; set; }
        public bool is_straight { get; set; }
        public bool has_variable_diameter { get; set; }
        public double total_length { get; set; }
        public double[] positions { get; set; }
        public Shape[] shape { get; set; }
        public string path_bend_code { get; set; }
        public Origin origin { get; set; }
    }
}
