/*
 * Holds one product collection as read from JSON, with its texts, family, data sources, product
 * types and countries, plus view state. The weaver attribute adds change notification to the
 * auto-properties, while IsVisible raises its own event.
 */
using PropertyChanged;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.ComponentModel;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Collections
{
    [AddINotifyPropertyChangedInterface]
    public class Collection : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts true, so a new collection is shown until IsVisible is set to false.
        /// </summary>
        private bool isVisible = true;

        [JsonProperty("product_key_translation")]
        public string Product { get; set; }

        [JsonProperty("description_key_translation")]
        public string Description { get; set; }


        [JsonProperty("product")]
        public string Family { get; set; }

        /// <summary>
        /// Sources, Types and Countries have no JSON attribute, so Newtonsoft fills them from keys
        /// of the same name, ignoring case, and leaves them null when the key is missing.
        /// </summary>
        public Sources Sources { get; set; } = null;
        public IEnumerable<ProductType> Types { get; set; }
        public IEnumerable<string> Countries { get; set; } = null;
        public bool IsExpanded { get; set; } = false;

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
