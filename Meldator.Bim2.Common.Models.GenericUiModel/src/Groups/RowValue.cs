/*
 * Right-hand value of a row, built by RowValueConverter. Getter and Setters stay null when the
 * json omits them.
 */
using System.Collections.Generic;
using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
using Newtonsoft.Json;
using Meldator.Bim2.Common.Models.GenericUiModel.components;
using Meldator.Bim2.Common.Models.GenericUiModel.Converters;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Groups
{
    [JsonConverter(typeof(RowValueConverter))]
    public class RowValue
    {
        /// <summary>
        /// Each lowercase member name matches the "type" string that the converter maps to it.
        /// </summary>
        public enum RowValueType
        {
            dropdown,
            inputbox,
            picture,
            productcode,
            radiobutton,
            text,
            togglebutton
        }
        public RowValueType Type { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public Property Getter { get; set; } = null;
        
        public BaseComponent Component { get; set; }

        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public IEnumerable<Property> Setters { get; set; } = null;
    }
}
