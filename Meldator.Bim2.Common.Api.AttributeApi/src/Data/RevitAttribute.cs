/*
 * Describes how an attribute maps onto a Revit parameter, with unit and type kept as JSON strings,
 * and compares entries by parameter identity.
 */
using Meldator.Bim2.Common.Api.Common;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Api.AttributeApi.Data
{
    public class RevitAttribute
    {
        public IEnumerable<string>? Countries { get; set; }

        public string? BuiltInParameter { get; set; }

        public string? SharedParameter { get; set; }

        public string? ParameterGroupName { get; set; }

        public bool IsInstance { get; set; }

        public Unit Unit => UnitExtensions.FromString(Unit.NOT_SET, UnitStr);

        [JsonProperty("unit")]
        public string? UnitStr { get; set; }

        /// <summary>
        /// The DOUBLE passed here is not used by FromString, so an absent type yields NOT_SET.
        /// </summary>
        public AttributeType Type => AttributeTypeExtension.FromString(AttributeType.DOUBLE, TypeStr);

        [JsonProperty("type")]
        public string? TypeStr { get; set; }

        /// <summary>
        /// Equality is one-sided: IsInstance must match, but only the name fields that are
        /// non-empty on this instance are compared, so an entry with no names equals every Revit
        /// attribute with the same IsInstance, while the reverse call may return false. Countries,
        /// unit and type are ignored.
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (!(obj is RevitAttribute attribute))
            {
                return false;
            }

            if (IsInstance != attribute.IsInstance)
            {
                return false;
            }

            if (!string.IsNullOrEmpty(ParameterGroupName) && !ParameterGroupName.Equals(attribute.ParameterGroupName))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(SharedParameter) && !SharedParameter.Equals(attribute.SharedParameter))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(BuiltInParameter) && !BuiltInParameter.Equals(attribute.BuiltInParameter))
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
