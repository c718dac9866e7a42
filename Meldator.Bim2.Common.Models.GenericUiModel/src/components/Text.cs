/*
 * Describes a styled text label. The keys bold, capital and display fill IsBold, IsCapital and
 * Display, and Color defaults to black, #000000, when it is missing.
 */
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    public class Text : BaseComponent
    {
        [JsonProperty("key_translation")]
        public string KeyTranslation { get; set; }

        [JsonProperty("bold")]
        public bool IsBold { get; set; } = false;

        [JsonProperty("capital")]
        public bool IsCapital { get; set; } = false;
        public string Color { get; set; } = "#000000";

        [JsonProperty("display")]
        public string Display { get; set; } = null;
    }
}
