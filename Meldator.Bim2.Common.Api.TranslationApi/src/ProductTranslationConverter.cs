/*
 * Reads product translation JSON and defines the shapes a whole translation file is deserialized
 * into. ProductTranslation carries the converter attribute, so Json.NET hands each product object
 * to ReadJson. ReadJson fills the four named sections from their fields and copies the remaining
 * top-level fields into Other as strings. Writing is not supported, so these types are only read.
 * TranslationFile is the root: general and configuration GUI texts, products by name, and CAD
 * texts grouped by usage, all later queried through Translation's dotted keys.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Meldator.Bim2.Common.Api.TranslationApi {

    public class ProductTranslationConverter : JsonConverter {

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A token other than an object start, such as a JSON null, yields null rather than a
        /// ProductTranslation.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
            if (reader.TokenType != JsonToken.StartObject) {
                return null;
            }

            JObject jObject = JObject.Load(reader);
            if (jObject == null) {
                return null;
            }

            var translation = new ProductTranslation();

            if (jObject.ContainsKey("type_description")) {
                translation.TypeDescription = jObject["type_description"].ToObject<IDictionary<string, string>>();
            }

            if (jObject.ContainsKey("sub_type_description")) {
                translation.SubTypeDescription = jObject["sub_type_description"].ToObject<IDictionary<string, string>>();
            }

            if (jObject.ContainsKey("type_name")) {
                translation.TypeName = jObject["type_name"].ToObject<IDictionary<string, string>>();
            }

            if (jObject.ContainsKey("material")) {
                translation.Material = jObject["material"].ToObject<IDictionary<string, string>>();
            }

            // The whole object is read a second time as a flat map, so the section fields read
            // above also appear here and must be filtered out below.
            var other = jObject.ToObject<IDictionary<string, object>>();
            if (other == null) {
                return translation;
            }

            // Entries named in the skip test are left out, entries with a null value are dropped,
            // and every other entry is stored in Other as its value's string form.
            foreach (var entry in other) {
                if (entry.Key == "type_description"
                    || entry.Key == "material") {
                    continue;
                }

                if (entry.Value == null) {
                    continue;
                }

                translation.Other.Add(entry.Key, entry.Value.ToString());
            }

            
            return translation;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
            throw new NotSupportedException();
        }
    }

    [JsonConverter(typeof(ProductTranslationConverter))]
    public class ProductTranslation {
        [JsonProperty("type_description")]
        public IDictionary<string, string> TypeDescription { get; set; } = new Dictionary<string, string>();

        [JsonProperty("sub_type_description")]
        public IDictionary<string, string> SubTypeDescription { get; set; } = new Dictionary<string, string>();

        [JsonProperty("type_name")]
        public IDictionary<string, string> TypeName { get; set; } = new Dictionary<string, string>();

        [JsonProperty("material")]
        public IDictionary<string, string> Material { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Has no JSON name of its own; only ReadJson fills it.
        /// </summary>
        public IDictionary<string, string> Other { get; set; } = new Dictionary<string, string>();
    }

    public class TranslationFile {
        [JsonProperty("gui_general")]
        public IDictionary<string, string> GuiGeneral { get; set; } = new Dictionary<string, string>();

        [JsonProperty("gui_configuration")]
        public IDictionary<string, string> GuiConfiguration { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Has no JsonProperty attribute, so Json.NET matches it to a field named "Products" by its
        /// default case-insensitive name matching, and each value goes through
        /// ProductTranslationConverter.
        /// </summary>
        public IDictionary<string, ProductTranslation> Products { get; set; } = new Dictionary<string, ProductTranslation>();

        /// <summary>
        /// A public field rather than a property; Json.NET still fills it from "cad", mapping each
        /// CAD usage name to its own key-to-text map.
        /// </summary>
        [JsonProperty("cad")]
        public IDictionary<string, IDictionary<string, string>> CadTranslations = new Dictionary<string, IDictionary<string, string>>();
    }
}
