/*
 * Reads one row-text JSON object into a RowText by looking at its "type" field and deserializing
 * its "component" object into the matching component class. An optional "image_reference" string
 * is copied across as well. The converter only reads: CanWrite is false, and both WriteJson and
 * CanConvert throw.
 */
using System;

using Meldator.Bim2.Common.Models.GenericUiModel.Groups;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Converters
{
    public class RowTextConverter : JsonConverter
    {
        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }

        public override object ReadJson(JsonReader reader,Type objectType,object existingValue,JsonSerializer serializer)
        {
            // Any token other than an object start, such as JSON null, yields null instead of an
            // exception.
            if (reader.TokenType != JsonToken.StartObject) return null;

            var jsonRow = JObject.Load(reader);

            var rowText = new RowText();
            // Without a "type" key the result is null, and the RowText created above is dropped.
            if (!jsonRow.ContainsKey("type")) return null;

            // Matching ignores case because of ToLower, so "Subtitle" and "SUBTITLE" both reach
            // the subtitle case.
            var rowType = jsonRow["type"].Value<string>().ToLower();

            switch (rowType)
            {
                case "text":
                        {
                            rowText.Type = RowText.RowTextType.Text;
                            rowText.Component = ParseComponent<components.Text>(jsonRow);
                            break;
                        }
                case "subtitle":
                        {
                            rowText.Type = RowText.RowTextType.Subtitle;
                            rowText.Component = ParseComponent<components.Subtitle>(jsonRow);
                            break;
                        }
                default:
                    // Any other type string stops deserialization of the whole document with this
                    // exception.
                    throw new NotImplementedException($"Invalid component type {rowType}");
            }

            // "image_reference" is optional; when it is absent, ImageReference stays null.
            if (jsonRow.ContainsKey("image_reference"))
            {
                rowText.ImageReference = jsonRow["image_reference"].Value<string>();
            }

            return rowText;
        }

        public override bool CanConvert(Type objectType)
        {
            throw new NotImplementedException();
        }
        /// <summary>
        /// Deserializes the "component" child into T through ToObject, which does not receive the
        /// serializer that was passed to ReadJson.
        /// </summary>
        private T ParseComponent<T>(JObject row)
        {
            return row["component"].ToObject<T>();
        }
    }
}
