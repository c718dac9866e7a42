/*
 * Describes a dropdown built from Property options. DefaultSelection is a plain object, so any
 * JSON value fits, and it stays null when default_selection is missing.
 */
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Models.GenericUiModel.components
{
    public class Dropdown : BaseComponent
    {
        public IEnumerable<common.api.Property> Options { get; set; }

        [Newtonsoft.Json.JsonProperty("default_selection")]
        public object DefaultSelection { get; set; } = null;
    }
}
