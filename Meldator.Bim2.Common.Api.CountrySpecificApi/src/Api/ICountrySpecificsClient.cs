/*
 * Declares the two lookups a country client offers: all language entries, and the country record
 * for one language code.
 */
using System.Collections.Generic;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;

namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Api;

public interface ICountrySpecificsClient
{
    IEnumerable<LanguageEntry> GetLanguages();
    CountrySpecifics GetCountrySpecifics(string country);
}
