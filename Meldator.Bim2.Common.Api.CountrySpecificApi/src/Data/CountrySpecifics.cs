/*
 * Holds one country's record as read from the JSON map; attributes map snake_case keys to
 * properties, and properties without an attribute, such as Brands, bind by name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Data;

public class CountrySpecifics
{
    /// <summary>
    /// Not read from JSON; the client sets it from the record's map key.
    /// </summary>
    public string CountryCode { get; set; }

    [JsonProperty("country_language")] public IDictionary<string, string> Languages { get; set; }

    public IEnumerable<string> Brands { get; set; }

    [JsonProperty("legal_name")] public string LegalName { get; set; }

    [JsonProperty("legal_id")] public string LegalId { get; set; }

    [JsonProperty("support_tech")] public string SupportTech { get; set; }

    [JsonProperty("support_bim")] public string SupportBim { get; set; }

    [JsonProperty("sales_units")] public IEnumerable<SalesUnit> SalesUnits { get; set; }

    [JsonProperty("localized_information")]
    public IDictionary<string, LocalizedInformation> LocalizedInformation { get; set; }

    [JsonProperty("hit")] public HitData Hit { get; set; }
}
