/*
 * Holds the contact strings of one sales unit of a country.
 */
namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Data
{
    public class SalesUnit
    {
        public string Address { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
    }
}
