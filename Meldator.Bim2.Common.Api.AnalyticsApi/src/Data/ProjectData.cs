using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.AnalyticsApi.Data
{
    /// <summary>
    /// The project a product is inserted in
    /// </summary>
    public class ProjectData
    {
        /// <summary>
        /// The selected country-language code, e.g. "de-DE"
        /// </summary>
        [JsonProperty("project_country")]
        public string ProjectCountry { get; set; }
    }
}
