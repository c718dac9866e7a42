/*
 * LogFunction describes a logging rule: the CAD software types it applies to, the UI conditions it
 * needs, its actions and its Revit feature data. IsValid decides whether the rule applies to the
 * current UI values on a given software type. The collections default to every software type and
 * to empty sequences, so an omitted field never leaves them null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.SoftwareCommons;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Log
{
    public class LogFunction
    {
        private const bool KEY_NOT_PRESENT = false;
        private const bool VALUE_MATCHING = true;

        [JsonProperty("cad")]
        public IEnumerable<SoftwareType> SoftwareTypes { get; set; } = Enum.GetValues(typeof(SoftwareType))
            .Cast<SoftwareType>();

        public IEnumerable<UiCondition> Conditions { get; set; } = Enumerable.Empty<UiCondition>();

        public IEnumerable<LogAction> Actions { get; set; } = Enumerable.Empty<LogAction>();

        public RevitFeature Revit { get; set; } = new RevitFeature();

        public bool IsValid(IDictionary<string, object> values, SoftwareType softwareType)
        {
            // if SoftwareTypes is set, but does not contain the software type, then return false
            if (SoftwareTypes != null && !SoftwareTypes.Contains(softwareType)) return false;

            // Every condition must match, and an empty Conditions list always passes. A key
            // missing from values fails. Values are compared with object.Equals, so boxed types
            // must agree: a condition integer read by Json.NET as long 1 does not equal int 1.
            return Conditions
                .Select(x =>
                {
                    if(!values.ContainsKey(x.Key))
                    {
                        return KEY_NOT_PRESENT;
                    }

                    var conditionValue = x.Value;
                    var currentValue = values[x.Key];

                    if (conditionValue == null && currentValue == null) return VALUE_MATCHING;

                    return Equals(conditionValue, currentValue);
                })
                .All(x => x);
        }
    }
}
