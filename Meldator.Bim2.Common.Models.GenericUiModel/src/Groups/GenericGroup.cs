/*
 * GenericGroup extends BaseGroup with an optional link, a warning string dictionary and a flag
 * that controls the incomplete warning. It uses the same raise-only-on-change notification as
 * BaseGroup. Link is plain data, a text block plus a string dictionary, with no change
 * notification.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Meldator.Bim2.Common.Models.GenericUiModel.common;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Groups
{
    public class Link
    {
        public Textblock Text { get; set; }
        public Dictionary<string, string> link { get; set; }
    }

    public class GenericGroup : BaseGroup
    {
        private Link link = null;
        private Dictionary<string, string> warning;
        /// <summary>
        /// The incomplete warning is shown by default; "is_incomplete_warning_visible": false hides
        /// it.
        /// </summary>
        private bool showIncomplete = true;

        public Link Link
        {
            get => link;
            set
            {
                // Dictionaries and links are compared by Equals, so a new instance with equal
                // contents still raises PropertyChanged.
                if (Equals(link, value)) return;
                link = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Link)));
            }
        }

        public Dictionary<string, string> Warning
        {
            get => warning;
            set
            {
                if (Equals(warning, value)) return;
                warning = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Warning)));
            }
        }

        [JsonProperty("is_incomplete_warning_visible")]
        public bool ShowIncomplete
        {
            get => showIncomplete;
            set
            {
                if (showIncomplete == value) return;
                showIncomplete = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(ShowIncomplete)));
            }
        }
    }
}
