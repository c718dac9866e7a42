/*
 * Describes one selectable product type inside a collection: its translated header, type, family,
 * file, image and countries, along with whether it is selected or visible. Those two flags raise
 * PropertyChanged by hand, and the weaver attribute covers the remaining auto-properties.
 */
using PropertyChanged;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.ComponentModel;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Collections
{
    [AddINotifyPropertyChangedInterface]
    public class ProductType : INotifyPropertyChanged
    {
        /// <summary>
        /// A new type starts unselected and visible.
        /// </summary>
        private bool isSelected = false;
        private bool isVisible = true;

        [JsonProperty("key_translation")]
        public string Header { get; set; }
        /// <summary>
        /// Type, Family, File and Image are read by matching the property name, ignoring case.
        /// </summary>
        public string Type { get; set; }
        public string Family { get; set; }
        public string File { get; set; }
        public IEnumerable<string> Countries { get; set; } = null;
        public string Image { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                isSelected = value;
                // The event carries the property name as a literal string, so renaming IsSelected
                // means changing this text as well.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
            }
        }

        public bool IsVisible
        {
            get { return isVisible; }
            set
            {
                isVisible = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsVisible"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
