/*
 * Describes a product code shown as a template of text pieces. Each piece can carry bold, capital
 * and color styling, a key and fallback text, and it notifies on change through the weaver. The
 * editable key sets IsEditable, which starts true.
 */
using PropertyChanged;

using Newtonsoft.Json;

using System.Collections.Generic;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    [AddINotifyPropertyChangedInterface]
    public class ProductCodeText
    {
        public bool Bold { get; set; } = false;
        public bool Capital { get; set; } = false;
        public string Color { get; set; } = string.Empty;
        public string Key { get; set; } = null;
        public string Text { get; set; } = null;
        /// <summary>
        /// This marker text stays in place until a fallback is assigned.
        /// </summary>
        public string Fallback { get; set; } = "FALLBACK NOT SET";
        public string Display { get; set; } = string.Empty;
    }

    public class ProductCode : BaseComponent
    {
        /// <summary>
        /// Pieces are kept in their JSON order.
        /// </summary>
        public IEnumerable<ProductCodeText> Template { get; set; }

        [JsonProperty("editable")]
        public bool IsEditable { get; set; } = true;
    }
}
