using Newtonsoft.Json.Linq;
using System;
using System.Linq;

namespace Meldator.Bim2.Common.Api.Common
{

    public static class UnitExtensions
    {
        /// <summary>
        /// Wandelt eine Einheit in eine andere Um.
        /// </summary>
        public static object ConvertTo(this Unit from, Unit to, object value)
        {
            // Values tagged NOT_SET have no real unit, so they pass through unchanged.
            if (from == Unit.NOT_SET || to == Unit.NOT_SET)
            {
                return value;
            }

            if (from == to)
            {
                return value;
            }

            if (value == null)
            {
                return value;
            }

            // Rate is the count of this unit in one base unit, so dividing by fromRate gives base
            // units and multiplying by toRate gives the target. For example, 2500 mm is 2500 / 1000
            // * 1 = 2.5 m.
            double fromRate = from.GetAttributeOfType<UnitAttribute>().Rate;
            double toRate = to.GetAttributeOfType<UnitAttribute>().Rate;
            double number = 0.0;

            // A JValue is unwrapped, and a JSON null yields null rather than a number.
            if (value is JValue val)
            {
                if (val.Value == null)
                {
                    return null;
                }
                value = val.Value;
            }

            if(value is double valueDouble)
            {
                number = valueDouble;
            }
            else if(value is int valueInt)
            {
                number = valueInt;
            }
            else if(double.TryParse(value.ToString(), out double parsedDouble))
            {
                number = parsedDouble;
            }
            else if (int.TryParse(value.ToString(), out int parsedInt))
            {
                number = parsedInt;
            }

            // The result is always a double, even when the input was an int or a string.
            number /= fromRate;
            number *= toRate;
            return number;
        }

        /// <summary>
        /// Wandelt einen String in das Unit um.
        /// </summary>
        public static Unit FromString(this Unit _unit, string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                // No match falls to FirstOrDefault, which is default(Unit) = 0, that is NOT_SET,
                // the same as empty input.
                return Unit.NOT_SET;
            }
            return Enum.GetValues(typeof(Unit)).Cast<Unit>()
                .Select(x=>(x, x.GetAttributeOfType<UnitAttribute>()))
                .Where(x => x.Item2 != null && x.Item2.Equals(str))
                .Select(x=>x.Item1)
                .FirstOrDefault();
        }

    }
}
