/*
 * Describes radio-button choices. The Options come as Property objects, and the default_selection
 * value is held as a plain object, null when absent.
 */
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    public class RadioButtonOption
    {
        public object Value { get; set; }
        public string Display { get; set; }
    }

    public class RadioButton : BaseComponent
    {
        public IEnumerable<common.api.Property> Options { get; set; }

        [Newtonsoft.Json.JsonProperty("default_selection")]
        public object DefaultSelection { get; set; } = null;

        /// <summary>
        /// Starts as NORMAL when the JSON gives no type.
        /// </summary>
        public RadioButtonType Type { get; set; } = RadioButtonType.NORMAL;
    }
}
