/*
 * Plain data for one UI row, read by Json.NET with the snake_case names given in the attributes.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.SoftwareCommons;
using System;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Groups
{
    /// <summary>
    /// In the Ui the Row with Text on the left and Selection on the right.
    /// </summary>
    public class Row
    {
        [JsonProperty("enabled_software_types")]
        public IEnumerable<SoftwareType> SoftwareTypes { get; set; } = Enum.GetValues(typeof(SoftwareType)).Cast<SoftwareType>();

        public bool IsEnabled(SoftwareType softwareType)
        {
            // A null list, for example from "enabled_software_types": null, enables the row
            // everywhere. BaseGroup.IsEnabled returns false in that case.
            if (SoftwareTypes == null) return true;

            return SoftwareTypes.Contains(softwareType);
        }

        [JsonProperty("selectable")]
        public bool IsSelectable { get; set; } = true;

        [JsonProperty("is_seperator_visible")]
        public bool IsSeparatorVisible { get; set; } = false;

        /// <summary>
        /// Ui.Validate requires this key to be unique across the rows of all groups.
        /// </summary>
        public string Key { get; set; }
        public RowText Text { get; set; }
        public RowValue Value { get; set; }

        /// <summary>
        /// Null means no visibility rules were given.
        /// </summary>
        public IEnumerable<Visibility> Visibility { get; set;} = null;

        [JsonProperty("optional")]
        public bool IsOptional { get; set; } = false;
    }
}
