/*
 * Holds one Allplan attribute entry read from JSON. Unit and Type are re-parsed from the raw
 * "unit" and "type" strings on each read; a missing or unknown type yields NOT_SET.
 */
using Meldator.Bim2.Common.Api.Common;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Api.AttributeApi.Data
{
    public class AllplanAttribute
    {
        public int Id { get; set; }

        public Unit Unit => UnitExtensions.FromString(Unit.NOT_SET, UnitStr);

        [JsonProperty("unit")]
        public string? UnitStr { get; set; }

        public AttributeType Type => AttributeTypeExtension.FromString(AttributeType.DOUBLE, TypeStr);

        [JsonProperty("type")]
        public string? TypeStr { get; set; }
    }
}
