using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Meldator.Bim2.Common.Models.ProductModel.General
{
    /// <summary>
    /// The geometry data of a product, kept as the nested values of its JSON object
    /// </summary>
    public sealed class GeometryModel
    {
        /// <summary>
        /// Gets or sets the geometry values by name
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, object> Data { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Gets the value at a path of names, e.g. {"anchors", "count"}; names match case-insensitively
        /// </summary>
        public object this[IEnumerable<string> path]
        {
            get
            {
                JToken token = JObject.FromObject(Data);
                foreach (var name in path)
                {
                    token = (token as JObject)?.GetValue(name, StringComparison.OrdinalIgnoreCase)
                        ?? throw new KeyNotFoundException(string.Join(".", path));
                }
                return token is JValue value ? value.Value : token;
            }
        }
    }
}
