/*
 * Loads a map of country records from the resource file "country_specifics.json" once, during
 * construction, and answers both lookups from that map afterwards. Each record gets its map key
 * copied into CountryCode as it is loaded. A country lookup scans every record for one whose
 * language map holds the requested code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Api;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Data;
using Meldator.Bim2.Common.Api.CountrySpecificApi.Exceptions;
using Meldator.Bim2.Common.Api.FileClientBase;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.CountrySpecificApi;

public class CountrySpecificsClient : FileClientBase.FileClientBase, ICountrySpecificsClient
{
    private IDictionary<string, CountrySpecifics> Countries = null;

    public CountrySpecificsClient(string resourcePath, string password) : base(resourcePath, password)
    {
        // The call with no arguments resolves to the private overload below; the constructor
        // blocks until it finishes, so Countries is filled before any public method runs.
        var init = Task.Run(async () => await GetFileContent());
        init.Wait();
    }

    public CountrySpecifics GetCountrySpecifics(string country)
    {
        // A code without a hyphen, such as "de", throws here, while "de-DE" goes on to the search.
        if (!country.Contains('-'))
        {
            throw new CountryLanguageNotFoundException(country);
        }

        // If no country lists the code, FirstOrDefault yields a default pair whose Value is null,
        // so the method returns null rather than throwing.
        return Countries.FirstOrDefault(x => x.Value.Languages.ContainsKey(country)).Value;
    }

    public IEnumerable<LanguageEntry> GetLanguages()
    {
        // Flattens every country's language map into entries, so a code listed under two countries
        // appears twice in the list.
        return Countries.SelectMany(x =>
            x.Value.Languages.Select(y => new LanguageEntry { Code = y.Key, Display = y.Value })).ToList();
    }

    private async Task<IDictionary<string, CountrySpecifics>> GetFileContent()
    {
        if (Countries != null) //cache for short term purpose.
        {
            return Countries;
        }

        var json = await GetFileContent("country_specifics.json", false, true);
        // No content yields an empty map, which Countries then holds.
        if (json == null) return Countries = new Dictionary<string, CountrySpecifics>();

        var countries = JsonConvert.DeserializeObject<IDictionary<string, CountrySpecifics>>(json);
        // The JSON keys are not inside the records, so each key is copied into its record's
        // CountryCode here.
        foreach (var country in countries) country.Value.CountryCode = country.Key;

        Countries = countries;
        return Countries;
    }
}
