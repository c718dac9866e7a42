/*
 * Reads one row-value JSON object into a RowValue. The optional "getter" and "setters" become
 * Property objects, and their raw source and unit strings are turned into enum values. Then "type"
 * chooses the component class that "component" is deserialized into. Last, the component's
 * DisplayUnit text is resolved into its Unit. The public static helpers GetSource, GetUnit and
 * ParseProperty can also be called on their own. The converter only reads: WriteJson and
 * CanConvert throw.
 */
using System;
using System.Collections.Generic;
using Meldator.Bim2.Common.Models.GenericUiModel.Groups;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using Meldator.Bim2.Common.Models.GenericUiModel.common.api;
using Meldator.Bim2.Common.Api.Common;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Converters
{
    public class RowValueConverter : JsonConverter
    {
        public override bool CanWrite => false;

        /// <summary>
        /// Null, empty or unrecognized text maps to Source.NOT_SET. The text is upper-cased first,
        /// so a match does not depend on the case of the input. Numeric text also parses, because
        /// Enum.TryParse accepts numbers.
        /// </summary>
        public static Source GetSource(string value)
        {
            if (string.IsNullOrEmpty(value)) return Source.NOT_SET;

            if(!Enum.TryParse<Source>(value.ToUpper(), out var result)) {
                return Source.NOT_SET;
            }

            return result;
        }
        public static Unit GetUnit(string value)
        {
            return UnitExtensions.FromString(Unit.NOT_SET, value);
        }

        /// <summary>
        /// Fills Source and Unit in place from the property's raw sourceValue and unitValue
        /// strings. A null property is ignored, which covers JSON nulls inside the setters list.
        /// </summary>
        public static void ParseProperty(Property property)
        {
            if (property == null) return;
            property.Source = GetSource(property.sourceValue);
            property.Unit = GetUnit(property.unitValue);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override object ReadJson(JsonReader reader,Type objectType,object existingValue,JsonSerializer serializer)
        {
            if (reader.TokenType != JsonToken.StartObject) return null;

            var jsonRow = JObject.Load(reader);

            // A missing "type" returns null before any getter or setter is parsed.
            if (!jsonRow.ContainsKey("type")) return null;

            var row = new RowValue();
            var rowType = jsonRow["type"].Value<string>().ToLower();

            // The getter is optional. When present, its Source and Unit are resolved at once. A
            // JSON null getter becomes null, and ParseProperty ignores it.
            if (jsonRow.ContainsKey("getter"))
            {
                row.Getter = jsonRow["getter"].ToObject<Property>();
                ParseProperty(row.Getter);
            }

            if (jsonRow.ContainsKey("setters"))
            {
                // A setters field that is JSON null gives a null sequence, which the loop below
                // skips. Null entries inside the list are skipped by ParseProperty.
                row.Setters = jsonRow["setters"].ToObject<IEnumerable<Property>>();
                foreach(var setter in row.Setters ?? new List<Property>())
                {
                    ParseProperty(setter);
                }
            }

            // The getter and setters are parsed before this switch, so an unknown type still
            // throws after that work is done. Each lowercase case string matches one RowValueType
            // member of the same name.
            switch (rowType)
            {
                case "dropdown":
                    row.Type = RowValue.RowValueType.dropdown;
                    row.Component = ParseComponent<components.Dropdown>(jsonRow);
                    break;
                case "inputbox":
                    row.Type = RowValue.RowValueType.inputbox;
                    row.Component = ParseComponent<components.InputBox>(jsonRow);
                    break;
                case "picture":
                    row.Type = RowValue.RowValueType.picture;
                    row.Component = ParseComponent<components.Picture>(jsonRow);
                    break;
                case "productcode":
                    row.Type = RowValue.RowValueType.productcode;
                    row.Component = ParseComponent<components.ProductCode>(jsonRow);
                    break;
                case "radiobutton":
                    row.Type = RowValue.RowValueType.radiobutton;
                    row.Component = ParseComponent<components.RadioButton>(jsonRow);
                    break;
                case "text":
                    row.Type = RowValue.RowValueType.text;
                    row.Component = ParseComponent<components.Text>(jsonRow);
                    break;
                case "togglebutton":
                    row.Type = RowValue.RowValueType.togglebutton;
                    row.Component = ParseComponent<components.ToggleButton>(jsonRow);
                    break;
                default:
                    // An unrecognized type stops deserialization with this exception.
                    throw new NotImplementedException($"Invalid component type {rowType}");
            }

            // Runs for every recognized type, so each built component has its Unit derived from
            // its DisplayUnit string.
            row.Component.Unit = GetUnit(row.Component.DisplayUnit);

            return row;
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Deserializes the "component" child into T through ToObject, without the serializer that
        /// was passed to ReadJson.
        /// </summary>
        private T ParseComponent<T>(JObject row)
        {
            return row["component"].ToObject<T>();
        }
    }
}
