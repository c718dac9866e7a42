/*
 * Raised for a language code that GetCountrySpecifics rejects; it keeps the code in Country and in
 * the message.
 */
using System;

namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Exceptions;

public class CountryLanguageNotFoundException : Exception
{
    public readonly string Country;

    public CountryLanguageNotFoundException(string country) : base("country_language not found: " + country)
    {
        Country = country;
    }
}
