using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.ConfigurationApi.Filter
{
    /// <summary>
    /// One product that matches a selection
    /// </summary>
    public class FilterItem
    {
        /// <summary>
        /// Gets or sets the reference the product is fetched by
        /// </summary>
        [JsonProperty("reference")]
        public string Reference { get; set; }
    }
}
