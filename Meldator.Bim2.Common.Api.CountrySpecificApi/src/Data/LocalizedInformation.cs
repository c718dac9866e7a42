/*
 * Holds the links, documentation entries and export lists stored for one key of a country's
 * "localized_information" map. Attributes map the snake_case keys, while Website binds by its
 * property name.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.CountrySpecificApi.Data
{
    public class LocalizedInformation
    {
        public string Website { get; set; }

        [JsonProperty("website_update")] public string WebsiteUpdate { get; set; }

        [JsonProperty("documentation_concretetoconcrete")] public string ConcreteConcreteDocumentation { get; set; }

        [JsonProperty("documentation_steeltoconcrete")] public string SteelConcreteDocumentation { get; set; }

        [JsonProperty("export_lists")] public ExportLists ExportLists { get; set; }
        
        /// <summary>
        /// A free map of documentation entries, beside the two fixed documentation properties
        /// above.
        /// </summary>
        [JsonProperty("documentation")] public IDictionary<string, string> Documentation { get; set; }
    }
}
