/*
 * Describes how an attribute maps onto a Tekla tab and parameter, with unit and type kept as JSON
 * strings and parsed when read.
 */
using Meldator.Bim2.Common.Api.Common;
using Newtonsoft.Json;
using System;

namespace Meldator.Bim2.Common.Api.AttributeApi.Data
{
    public class TeklaAttribute
    {
        public string? TabName { get; set; }

        public string? ParameterName { get; set; }

        public string? ParameterKey { get; set; }

        public Unit Unit => UnitExtensions.FromString(Unit.NOT_SET, UnitStr);

        [JsonProperty("unit")]
        public string? UnitStr { get; set; }

        public AttributeType Type => AttributeTypeExtension.FromString(AttributeType.DOUBLE, TypeStr);

        [JsonProperty("type")]
        public string? TypeStr { get; set; }

        /// <summary>
        /// Compares only the tab name, parameter name and parameter key that are non-empty on this
        /// instance, using case-sensitive ordinal equality; an entry with just TabName "A" equals
        /// any entry whose TabName is "A".
        /// </summary>
        public override bool Equals(object? obj)
        {
            if (!(obj is TeklaAttribute attribute))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(TabName) && !TabName.Equals(attribute.TabName))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(ParameterName) && !ParameterName.Equals(attribute.ParameterName))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(ParameterKey) && !ParameterKey.Equals(attribute.ParameterKey))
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
