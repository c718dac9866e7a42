/*
 * One rebar group of a full hit item, used for top, bottom, shear, stirrup and mounting bars; d,
 * shear_angle and total_length start at 0.0, and quantity at 0.
 */
namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class RebarBase
    {
        public int quantity { get; set; }
        public string material { get; set; }
        public double? d { get; set; } = 0.0;
        public AnchorHead anchor_head { get; set; }
        public double[] positions { get; set; }
        public double? shear_angle { get; set; } = 0.0;
        public string path_bend_code { get; set; }
        public double? total_length { get; set; } = 0.0;
        public Shape[] shape { get; set; }
        public Origin origin { get; set; }
    }
}
