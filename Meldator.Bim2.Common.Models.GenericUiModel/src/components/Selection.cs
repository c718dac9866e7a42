/*
 * Holds one choosable entry. It starts unselected and disabled with a null Value, and the weaver
 * makes each property notify on change.
 */
using PropertyChanged;


namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    [AddINotifyPropertyChangedInterface]
    public class Selection
    {
        public bool IsSelected { get; set; } = false;
        public bool IsEnabled { get; set; } = false;
        public object Value { get; set; } = null;
        public string Display { get; set; }
    }
}
