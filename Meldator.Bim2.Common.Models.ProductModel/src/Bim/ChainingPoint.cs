using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim
{
    /// <summary>
    /// Chaining point
    /// </summary>
    public class ChainingPoint
    {
        /// <summary>
        /// Gets or sets if the chaining point is an insertion point
        /// </summary>
        [JsonProperty("is_insertion_point")]
        public bool IsInsertionPoint { get; set; }

        /// <summary>
        /// Gets or sets the origin
        /// </summary>
        [JsonProperty("origin")]
        public Origin Origin { get; set; }
    }
}
