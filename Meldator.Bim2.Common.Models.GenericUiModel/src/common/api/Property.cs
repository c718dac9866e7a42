using Meldator.Bim2.Common.Api.Common;

using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.common.api
{
    public class Property
    {
        public string Display { get; set; }
        public string Key { get; set; } = null;
        public object Default { get; set; } = null;

        /// <summary>
        /// unitValue and sourceValue keep the raw JSON strings.
        /// </summary>
        [JsonProperty("unit")]
        public string unitValue { get; set; } = null;

        /// <summary>
        /// Unit and Source are never read from JSON. They keep NOT_LOADED until code
        /// assigns them.
        /// </summary>
        [JsonIgnore]
        public Unit Unit { get; set; } = Unit.NOT_LOADED;

        [JsonProperty("source")]
        public string sourceValue { get; set; } = null;
        
        [JsonIgnore]
        public Source Source { get; set; } = Source.NOT_LOADED;
    }
}
