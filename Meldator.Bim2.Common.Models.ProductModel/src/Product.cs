using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.General;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel
{
    /// <summary>
    /// A configured product: its general data, its Bim model and, for a multi-part product, its sub-products.
    /// </summary>
    public sealed class Product
    {
        /// <summary>
        /// Gets or sets the general data of the product
        /// </summary>
        [JsonProperty("general")]
        public GeneralModel General { get; set; }

        /// <summary>
        /// Gets or sets the Bim model of the product
        /// </summary>
        [JsonProperty("bim")]
        public BimModel Bim { get; set; }

        /// <summary>
        /// Gets or sets the option values the product was chosen from
        /// </summary>
        [JsonProperty("options")]
        public IDictionary<string, IEnumerable<object>> Options { get; set; }

        /// <summary>
        /// Gets or sets the sub-products of a multi-part product
        /// </summary>
        [JsonProperty("products")]
        public List<Product> Products { get; set; } = new List<Product>();

        /// <summary>
        /// Gets or sets the product key (collection) the product belongs to
        /// </summary>
        [JsonProperty("product_key")]
        public string ProductKey { get; set; }
    }
}
