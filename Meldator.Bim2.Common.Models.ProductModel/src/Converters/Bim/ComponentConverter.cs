/*
 * Reads polymorphic Component objects from JSON. The type field picks the concrete class, a
 * per-kind method copies that kind's own keys, and the origin and cutout lists shared by every
 * kind are added afterwards. Nested components under cutout and anchor_head are read as Component
 * again, so they come back through this converter by way of the attribute on Component, to any
 * depth. Writing is turned off, and a non-object token or an empty object yields null rather than
 * an exception.
 */
using System;
using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Meldator.Bim2.Common.Models.ProductModel.Converters.Bim
{
    /// <summary>
    /// Converter for <see cref="Component"/> classes
    /// </summary>
    public sealed class ComponentConverter : JsonConverter
    {
        /// <summary>
        /// Specifies if this converter support the writing
        /// </summary>
        public override bool CanWrite => false;

        /// <summary>
        /// Check if the object type is convertible using this converter
        /// </summary>
        /// <param name="objectType">The type of the object</param>
        /// <returns>In this implementation it thros always an exception, as it is not used</returns>
        public override bool CanConvert(Type objectType)
        {
            // Json.NET does not call CanConvert for a converter applied through a JsonConverter
            // attribute, as on Component.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Read a <see cref="Component"/> from a Json reader
        /// </summary>
        /// <param name="reader">The json reader</param>
        /// <param name="objectType">The object type</param>
        /// <param name="existingValue">The object exiting value</param>
        /// <param name="serializer">The serializer</param>
        /// <returns>The a class that inherit from the <see cref="Component"/> class</returns>
        /// <exception cref="System.DataMisalignedException">If the json does not contain the <see cref="Component.Type"/> field,that should be contained in al parts </exception>
        /// <exception cref="System.NotImplementedException"> If the <see cref="Component.Type"/> found ad invalid value</exception>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null, or any non-object token where a part is expected, is read as a null
            // component.
            if (reader.TokenType != JsonToken.StartObject)
            {
                return null;
            }

            var item = JObject.Load(reader);
            // An empty object {} also yields null, so it is accepted without a type field.
            if (item.Count == 0)
            {
                return null;
            }

            // Any non-empty object without type fails here, for example an object that groups
            // several parts.
            if (!item.ContainsKey("type"))
            {
                throw new System.DataMisalignedException("Each part inside the parts MUST have a type field. GROUPS ARE NOT ALLOWED HERE");
            }

            var type = item["type"].ToObject<ComponentType>();
            Component component = null;

            switch (type)
            {
                case ComponentType.Cuboid:
                    component = ParseCuboid(item);
                    break;
                case ComponentType.Revolution:
                    component = ParseRevolution(item);
                    break;
                case ComponentType.Extrusion:
                    component = ParseExtrusion(item);
                    break;
                case ComponentType.Rebar:
                    component = ParseRebar(item);
                    break;
                case ComponentType.Loft:
                    component = ParseLoft(item);
                    break;
                case ComponentType.Line:
                    component = ParseLine(item);
                    break;
                // Kinds with no case above, such as FreeRotation, land here and throw.
                default:
                    throw new NotImplementedException($"type {type} is not implemented");
            }

            if (component != null)
            {
                // Origin and cutout are read once here for every kind, so the Parse methods handle
                // only their own keys; a missing key leaves Origins or Cutout null.
                if (item["origin"] != null)
                {
                    component.Origins = item["origin"].ToObject<IEnumerable<Origin>>();
                }

                if (item["cutout"] != null)
                {
                    // Each cutout entry is itself a Component and goes back through ReadJson; an
                    // empty object in the list becomes a null entry.
                    component.Cutout = item["cutout"].ToObject<List<Component>>();
                }
            }

            return component;
        }

        /// <summary>
        /// Not implemented
        /// </summary>
        /// <param name="writer">not used</param>
        /// <param name="value">not used</param>
        /// <param name="serializer">not used</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Because CanWrite is false, Json.NET serializes Component values without this
            // converter and does not call this method.
            throw new NotImplementedException();
        }

        /// <summary>
        /// Every key is optional; an absent key keeps the default, e.g. UseRebarFunction false and
        /// AnchorHead null.
        /// </summary>
        private Rebar ParseRebar(JObject item)
        {
            var rebar = new Rebar();
            if (item.ContainsKey("path_bend_code"))
            {
                rebar.PathBendCode = item["path_bend_code"].Value<string>();
            }

            if (item.ContainsKey("rebar_function"))
            {
                rebar.UseRebarFunction = item["rebar_function"].Value<bool>();
            }

            if (item.ContainsKey("anchor_head"))
            {
                // The anchor head is a full nested Component with its own type, parsed
                // recursively.
                rebar.AnchorHead = item["anchor_head"].ToObject<Component>();
            }

            if (item.ContainsKey("anchor_head_position_end"))
            {
                rebar.IsAnchorHeadPositionEnd = item["anchor_head_position_end"].Value<bool>();
            }

            return rebar;
        }

        private Extrusion ParseExtrusion(JObject item)
        {
            var extrusion = new Extrusion();
            if (item.ContainsKey("profile"))
            {
                extrusion.Profile = item["profile"].ToObject<List<ProfilePoint>>();
            }

            if (item.ContainsKey("path"))
            {
                extrusion.Path = item["path"].ToObject<List<ProfilePoint>>();
            }

            // A JSON null or an empty string leaves Length at 0, since both give an empty
            // ToString; "length": "" keeps 0, while "length": 1200 sets 1200.
            if (item.ContainsKey("length") && item["length"] != null && !string.IsNullOrEmpty(item["length"].ToString()))
            {
                extrusion.Length = item["length"].Value<double>();
            }

            return extrusion;
        }

        private Line ParseLine(JObject item)
        {
            var line = new Line();
            if (item.ContainsKey("path"))
            {
                line.Path = item["path"].ToObject<List<ProfilePoint>>();
            }

            return line;
        }

        /// <summary>
        /// The keys axis_origin, sweep_angle and axis_direction have no JsonProperty on Revolve, so
        /// only this method maps them; a missing axis key keeps the (0,0,0) point from Revolve's
        /// initializers.
        /// </summary>
        private Revolve ParseRevolution(JObject item)
        {
            var revolve = new Revolve();
            if (item.ContainsKey("profile"))
            {
                revolve.Profile = item["profile"].ToObject<List<ProfilePoint>>();
            }

            if (item.ContainsKey("axis_origin"))
            {
                revolve.AxisOrigin = item["axis_origin"].ToObject<Point3D>();
            }

            if (item.ContainsKey("sweep_angle"))
            {
                revolve.SweepAngle = item["sweep_angle"].Value<double>();
            }

            if (item.ContainsKey("axis_direction"))
            {
                revolve.AxisDirections = item["axis_direction"].ToObject<Point3D>();
            }

            return revolve;
        }

        private Loft ParseLoft(JObject item)
        {
            var loft = new Loft();
            if (item.ContainsKey("profile"))
            {
                // Each element of profile is one polyline, itself an array of points, so the JSON
                // is an array of arrays.
                loft.Profiles = item["profile"].ToObject<IEnumerable<List<ProfilePoint>>>();
            }

            return loft;
        }

        /// <summary>
        /// A missing corner key leaves MinPoint or MaxPoint null, since Cuboid sets no default.
        /// </summary>
        private Cuboid ParseCuboid(JObject item)
        {
            var cuboid = new Cuboid();
            if (item.ContainsKey("min_point"))
            {
                cuboid.MinPoint = item["min_point"].ToObject<Point3D>();
            }

            if (item.ContainsKey("max_point"))
            {
                cuboid.MaxPoint = item["max_point"].ToObject<Point3D>();
            }

            return cuboid;
        }
    }
}
