/*
 * Reads the polymorphic group objects of the UI model from JSON. Each object is picked by its
 * "type" key, and a GenericGroup is filled field by field from whichever optional keys are
 * present. The converter only reads. Writing and CanConvert both throw, so it works only where
 * Newtonsoft never asks CanConvert, such as when it is attached through a JsonConverter attribute.
 */
using System;
using System.Collections.Generic;
using Meldator.Bim2.Common.Models.GenericUiModel.common;
using Meldator.Bim2.Common.Models.GenericUiModel.Groups;
using Meldator.Bim2.Common.SoftwareCommons;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Meldator.Bim2.Common.Models.GenericUiModel.Converters
{
    public class BaseGroupConverter : JsonConverter
    {
        /// <summary>
        /// Because this is false, Newtonsoft does not call WriteJson and serializes groups in its
        /// normal way.
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// This always throws, so the converter cannot be placed in a serializer's Converters list.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            throw new NotSupportedException();
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A token that is not an object, such as a JSON null, yields a null group.
            if (reader.TokenType == JsonToken.StartObject)
            {
                // The whole object is loaded first so "type" can be checked wherever it sits among
                // the keys.
                var item = JObject.Load(reader);
                if (!item.ContainsKey("type"))
                    return null;

                BaseGroup baseGroup = null;
                // The value is lowercased, so "Positioning" and "POSITIONING" both match. An
                // unknown or null type matches no case, and the method returns null.
                switch (item["type"].Value<string>()?.ToLower())
                {
                    case "generic":
                    {
                        baseGroup = new GenericGroup
                        {
                            Type = GroupType.Generic
                        };

                        if (item.ContainsKey("is_expanded"))
                            baseGroup.IsExpanded = item["is_expanded"].Value<bool>();

                        if (item.ContainsKey("header"))
                            baseGroup.Header = item["header"].ToObject<Textblock>();

                        // The nested values are converted with ToObject's own serializer rather
                        // than the one passed in, so that serializer's settings do not reach them.
                        if (item.ContainsKey("rows"))
                            baseGroup.Rows = item["rows"].ToObject<IEnumerable<Row>>();
                            
                        // baseGroup is typed as BaseGroup, so the cast is needed to reach members
                        // that only GenericGroup has.
                        if (item.ContainsKey("link"))
                            (baseGroup as GenericGroup).Link = item["link"].ToObject<Link>();

                        if (item.ContainsKey("warning"))
                            (baseGroup as GenericGroup).Warning = item["warning"].ToObject<Dictionary<string, string>>();

                        if (item.ContainsKey("is_incomplete_warning_visible"))
                            (baseGroup as GenericGroup).ShowIncomplete = item["is_incomplete_warning_visible"].ToObject<bool>();

                        if (item.ContainsKey("enabled_software_types"))
                            baseGroup.SoftwareTypes = item["enabled_software_types"].ToObject<IEnumerable<SoftwareType>>();

                        break;
                    }
                    // Positioning also builds a GenericGroup, but it reads only four keys. For
                    // example, {"type":"positioning","link":{…}} gives Type Positioning with Link
                    // left unset.
                    case "positioning":
                    {
                        baseGroup = new GenericGroup
                        {
                            Type = GroupType.Positioning
                        };

                        if (item.ContainsKey("enabled_software_types"))
                            baseGroup.SoftwareTypes = item["enabled_software_types"].ToObject<IEnumerable<SoftwareType>>();

                        if (item.ContainsKey("is_expanded"))
                            baseGroup.IsExpanded = item["is_expanded"].Value<bool>();

                        if (item.ContainsKey("header"))
                            baseGroup.Header = item["header"].ToObject<Textblock>();

                        if (item.ContainsKey("rows"))
                            baseGroup.Rows = item["rows"].ToObject<IEnumerable<Row>>();

                        break;
                    }
                }

                // Keys that are absent leave the group's own defaults in place.
                return baseGroup;
            }

            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
    }
}
