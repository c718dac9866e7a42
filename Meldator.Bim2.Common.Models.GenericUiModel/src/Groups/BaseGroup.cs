/*
 * Bindable model of one UI group: header, expanded and incomplete flags, group type, rows, and the
 * software types it is enabled for. Every setter compares the new value with the current one and
 * raises PropertyChanged only on a change. Reference-typed values are compared with Equals, so a
 * new collection with the same contents still counts as a change unless its type overrides Equals.
 * JSON reading goes through BaseGroupConverter. Subclasses such as GenericGroup reuse
 * OnPropertyChanged for their own properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Meldator.Bim2.Common.Models.GenericUiModel.common;
using Meldator.Bim2.Common.Models.GenericUiModel.Converters;
using Meldator.Bim2.Common.SoftwareCommons;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Groups
{
    [JsonConverter(typeof(BaseGroupConverter))]
    public class BaseGroup : INotifyPropertyChanged
    {
        /// <summary>
        /// Defaults to every SoftwareType value, so a group is enabled everywhere unless
        /// "enabled_software_types" says otherwise.
        /// </summary>
        private IEnumerable<SoftwareType> softwareTypes = Enum.GetValues(typeof(SoftwareType)).Cast<SoftwareType>();
        private Textblock header;
        /// <summary>
        /// Groups start expanded; "is_expanded": false collapses a group.
        /// </summary>
        private bool isExpanded = true;
        private bool isInComplete = false;
        private GroupType type;
        private IEnumerable<Row> rows;

        public event PropertyChangedEventHandler PropertyChanged;

        [JsonProperty("enabled_software_types")]
        public IEnumerable<SoftwareType> SoftwareTypes
        {
            get => softwareTypes;
            set
            {
                if (Equals(softwareTypes, value)) return;
                softwareTypes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(SoftwareTypes)));
            }
        }

        /// <summary>
        /// A null list disables the group for every software type. Row.IsEnabled does the opposite
        /// and treats null as enabled.
        /// </summary>
        public bool IsEnabled(SoftwareType softwareType)
        {
            if (SoftwareTypes == null) return false;

            return SoftwareTypes.Contains(softwareType);
        }

        public Textblock Header
        {
            get => header;
            set
            {
                if (Equals(header, value)) return;
                header = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Header)));
            }
        }

        [JsonProperty("is_expanded")]
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                if (isExpanded == value) return;
                isExpanded = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsExpanded)));
            }
        }

        public bool IsInComplete
        {
            get => isInComplete;
            set
            {
                if (isInComplete == value) return;
                isInComplete = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(IsInComplete)));
            }
        }

        /// <summary>
        /// Type of group.
        /// used for ui adaption for the different profile products
        /// </summary>
        public GroupType Type
        {
            get => type;
            set
            {
                if (type == value) return;
                type = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Type)));
            }
        }

        public IEnumerable<Row> Rows
        {
            get => rows;
            set
            {
                if (Equals(rows, value)) return;
                rows = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Rows)));
            }
        }

        /// <summary>
        /// With no subscribers the event is null, and the call does nothing.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
