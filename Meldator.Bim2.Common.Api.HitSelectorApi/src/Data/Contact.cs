/*
 * Plain holder of address, phone and email strings with no defaults.
 */
namespace Meldator.Bim2.Common.Api.HitSelectorApi.Data
{
    internal class Contact
    {
        public string address { get; set; }
        public string phone { get; set; }
        public string email { get; set; }
    }
}
