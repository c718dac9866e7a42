/*
 * Pairs a language code with its display text for GetLanguages.
 */
namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Data
{
    public class LanguageEntry
    {
        public string Code { get; set; }
        public string Display { get; set; }
    }
}
