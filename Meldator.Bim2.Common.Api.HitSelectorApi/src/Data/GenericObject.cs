/*
 * Names an extra object with its material and Origin position.
 */
namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class GenericObject
    {
        public string name { get; set; }
        public string material { get; set; }
        public Origin origin { get; set; }
    }
}
