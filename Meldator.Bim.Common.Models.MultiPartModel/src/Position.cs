/*
 * JSON model of one position in a multipart design: its name, creation value, messages, base
 * elements, insertion point and solutions.
 */
using Meldator.Bim2.Common.Models.ProductModel;
using Meldator.Bim2.Common.Models.ProductModel.InsertionPoint;

using Newtonsoft.Json;

using System.Collections.Generic;
using System.Linq;

namespace Meldator.Bim.Common.Models.MultiPartModel
{
    public class Position
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("createdAt")]
        public long CreatedAt { get; set; }

        [JsonProperty("messages")]
        public IEnumerable<object> Messages { get; set; } = Enumerable.Empty<object>();

        [JsonProperty("base_elements")]
        public IEnumerable<object> BaseElements { get; } = Enumerable.Empty<object>();

        /// <summary>
        /// The plural key insertion_points maps to a single object, preset so it stays non-null
        /// when the key is absent.
        /// </summary>
        [JsonProperty("insertion_points")]
        public InsertionPoint InsertionPoint { get; set; } = new InsertionPoint();

        /// <summary>
        /// Unlike the other collections here, this defaults to null rather than empty.
        /// </summary>
        [JsonProperty("solution")]
        public IEnumerable<Solution> Solutions { get; set; } = null;
    }
}
