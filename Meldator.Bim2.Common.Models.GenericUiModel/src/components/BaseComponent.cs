/*
 * Holds the fields every UI component shares. A missing display_unit stays empty, and Unit stays
 * NOT_LOADED unless JSON or code sets it.
 */
using Meldator.Bim2.Common.Api.Common;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    public class BaseComponent
    {
        public bool Bold { get; set; } = false;

        [Newtonsoft.Json.JsonProperty("display_unit")]
        public string DisplayUnit { get; set; } = string.Empty;

        public Unit Unit { get; set; } = Unit.NOT_LOADED;
    }
}
