/*
 * Holds the csbs entry of a full hit item; quantity starts at 0 and z at null when JSON omits
 * them.
 */
namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class Csbs
    {
        public string name { get; set; }
        public string material { get; set; }
        public int quantity { get; set; } = 0;
        public double? z { get; set; } = null;
        public string type { get; set; }
        public double[] positions { get; set; }
    }
}
