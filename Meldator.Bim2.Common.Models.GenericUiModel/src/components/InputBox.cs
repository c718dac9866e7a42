/*
 * Describes a numeric or text input box. Its limits and default each come as a Property and are
 * null when their key is missing.
 */
using System;
using System.ComponentModel;

using Meldator.Bim2.Common.Models.GenericUiModel.common.api;

using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    public class InputBox : BaseComponent
    {
        public InputBoxType Type
        {
            // Parsed again on each read. For example, "integer" becomes "INTEGER" before a
            // case-insensitive parse. A string naming no enum member throws ArgumentException, and
            // a null string throws on ToUpper.
            get { return (InputBoxType)Enum.Parse(typeof(InputBoxType), InputBoxTypeStr.ToUpper(), true); }
        }

        [JsonProperty("type")]
        public string InputBoxTypeStr { get; set; } = "integer";

        [JsonProperty("min_value")]
        public common.api.Property MinValue { get; set; } = null;

        [JsonProperty("max_value")]
        public common.api.Property MaxValue { get; set; } = null;

        [JsonProperty("default_value")]
        public common.api.Property DefaultValue { get; set; } = null;
    }
}
