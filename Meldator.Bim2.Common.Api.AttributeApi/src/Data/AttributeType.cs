/*
 * Defines attribute value kinds and two helpers. FromString maps a name to a kind by comparing
 * lower-cased enum names, and ToType converts a loosely typed value to the CLR type of a kind.
 * ToType writes non-text values as invariant strings before parsing them, then falls back to type
 * checks. Its result is a double, int, bool or string, or the input unchanged for null, NOT_SET or
 * an unlisted kind.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Meldator.Bim2.Common.Api.AttributeApi.Data
{
    public enum AttributeType
    {
        NOT_SET = 0,
        TEXT = 1,
        INTEGER = 2,
        DOUBLE = 3,
        BOOLEAN = 4
    }

    public static class AttributeTypeExtension
    {
        /// <summary>
        /// The receiver is never read: "Integer" lowers to "integer" and matches INTEGER, while
        /// null, "" or "float" give NOT_SET.
        /// </summary>
        public static AttributeType FromString(this AttributeType attributeType, string? str)
        {
            if (string.IsNullOrEmpty(str))
            {
                return AttributeType.NOT_SET;
            }

            str = str.ToLower();

            foreach (AttributeType val in Enum.GetValues(typeof(AttributeType)))
            {
                if (val.ToString().ToLower().Equals(str))
                {
                    return val;
                }
            }

            return AttributeType.NOT_SET;
        }

        public static object? ToType(this AttributeType attributeType, object? value)
        {
            if (value == null)
            {
                return value;
            }

            if (attributeType.Equals(AttributeType.NOT_SET))
            {
                return value;
            }

            if (attributeType.Equals(AttributeType.TEXT))
            {
                return value.ToString();
            }

            // A number is written invariantly, so it reads back with the parses below on any
            // machine.
            string str = Convert.ToString(value, CultureInfo.InvariantCulture);

            // A string "12.5" parses to 12.5, while true is written as "True", fails the parse and
            // reaches the bool branch as 1.0; any other unparsable value gives 0.0.
            if (attributeType.Equals(AttributeType.DOUBLE))
            {
                if (double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue))
                {
                    return doubleValue;
                }

                if (value is int intValue)
                {
                    return (double)intValue;
                }

                if (value is bool boolValue)
                {
                    return boolValue ? 1.0 : 0.0;
                }

                return 0.0;
            }

            // A double 2.7 is written as "2.7", which int.TryParse rejects, so the cast below
            // truncates it to 2; the string "2.7" has no such branch and gives 0.
            if (attributeType.Equals(AttributeType.INTEGER))
            {
                if (int.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out int integer))
                {
                    return integer;
                }

                if (value is double doubleValue)
                {
                    return (int)doubleValue;
                }

                if (value is bool boolValue)
                {
                    return boolValue ? 1 : 0;
                }

                if (str.ToLower().Equals("true"))
                {
                    return 1;
                }

                return 0;
            }

            // Text such as "false" is read by bool.TryParse; numbers count as true only when
            // positive, so -1 and 0 give false and 0.5 gives true.
            if (attributeType.Equals(AttributeType.BOOLEAN))
            {
                if (bool.TryParse(str, out bool boolValue))
                {
                    return boolValue;
                }

                if (int.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out int integer))
                {
                    return integer > 0;
                }

                if (double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out double doubleValue))
                {
                    return doubleValue > 0d;
                }

                if (str.ToLower().Equals("true"))
                {
                    return true;
                }

                return false;
            }
            else
            {
                return value;
            }
        }
    }
}
