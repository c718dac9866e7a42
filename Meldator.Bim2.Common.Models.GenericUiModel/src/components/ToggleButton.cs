/*
 * Holds a toggle whose Selected Property is null when no selected key is present.
 */
using Meldator.Bim2.Common.Models.GenericUiModel.common.api;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    public class ToggleButton : BaseComponent
    {
        public Property Selected { get; set; }
    }
}
