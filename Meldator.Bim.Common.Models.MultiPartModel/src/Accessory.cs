/*
 * Newtonsoft.Json data model for an accessory, mapping the lowercase JSON keys id, reference and
 * origin onto its properties.
 */
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;

using Newtonsoft.Json;

namespace Meldator.Bim.Common.Models.MultiPartModel
{
    public class Accessory
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("origin")]
        public Origin Origin { get; set; }
    }
}
