/*
 * Maps a JSON attribute file: a version number and six optional dictionaries from string keys to
 * AttributeSet. CountrySpecific and CustomerAttributes bind to snake_case JSON names, and the
 * others use Newtonsoft's default name matching.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Api.AttributeApi.Data
{
    public class AttributeFile
    {
        public int Version { get; set; }

        public IDictionary<string, AttributeSet>? EngineeringDB { get; set; }

        public IDictionary<string, AttributeSet>? Translations { get; set; }

        public IDictionary<string, AttributeSet>? Gui { get; set; }

        [JsonProperty("country_specific")]
        public IDictionary<string, AttributeSet>? CountrySpecific { get; set; }

        public IDictionary<string, AttributeSet>? Programmed { get; set; }

        [JsonProperty("customer_attributes")]
        public IDictionary<string, AttributeSet>? CustomerAttributes { get; set; }
    }
}
