/*
 * Describes where a collection's data is fetched from. Sources holds up to three source
 * descriptors, and any of them is null when its key is missing from the JSON.
 */
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Collections
{

    public class SelectorV2Source
    {
        [JsonProperty("collection_name")]
        public string CollectionName { get; set; }

        [JsonProperty("product_key")]
        public string ProductKey { get; set; }

        /// <summary>
        /// Date has no JSON attribute, so it is read from a date key. When the key is missing, the
        /// value stays "latest", and CalculationStandard likewise stays "ec2".
        /// </summary>
        public string Date { get; set; } = "latest";

        [JsonProperty("calculation_standard")]
        public string CalculationStandard { get; set; } = "ec2";
    }

    public class HitSelectorSource
    {
        /// <summary>
        /// Only a version is kept for this source, and it also defaults to "latest".
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; } = "latest";
    }

    public class MultiPartSelectorSource
    {
        [JsonProperty("collection_name")]
        public string CollectionName { get; set; }

        [JsonProperty("product_key")]
        public string ProductKey { get; set; }

        /// <summary>
        /// Same shape and defaults as SelectorV2Source: an omitted key keeps "latest" and "ec2".
        /// </summary>
        public string Date { get; set; } = "latest";

        [JsonProperty("calculation_standard")]
        public string CalculationStandard { get; set; } = "ec2";
    }

    public class Sources
    {
        public SelectorV2Source SelectorV2 { get; set; }
        public HitSelectorSource HitSelector { get; set; }
        public MultiPartSelectorSource MultiPart { get; set; }
    }
}
