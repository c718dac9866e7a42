/*
 * Left-hand text of a row, always built by RowTextConverter from the "type" field and the
 * "component" object.
 */
using Meldator.Bim2.Common.Models.GenericUiModel.components;
using Meldator.Bim2.Common.Models.GenericUiModel.Converters;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Groups
{
    [JsonConverter(typeof(RowTextConverter))]
    public class RowText
    {
        /// <summary>
        /// Member names match the lowercase "subtitle" and "text" strings that the converter
        /// accepts.
        /// </summary>
        public enum RowTextType
        {
            Subtitle,
            Text
        }

        public RowTextType Type { get; set; }
        public BaseComponent Component { get; set; }

        [JsonProperty("image_reference", NullValueHandling = NullValueHandling.Ignore)]
        public string ImageReference { get; set; }
    }
}
