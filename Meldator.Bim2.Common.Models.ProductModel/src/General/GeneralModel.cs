using System.Collections.Generic;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.General
{
    /// <summary>
    /// The general data of a product
    /// </summary>
    public sealed class GeneralModel
    {
        /// <summary>
        /// Gets or sets the product reference
        /// </summary>
        [JsonProperty("reference")]
        public string Reference { get; set; }

        /// <summary>
        /// Gets or sets the reference the configuration UI restores the product from
        /// </summary>
        [JsonProperty("ui_reference")]
        public string UiReference { get; set; }

        /// <summary>
        /// Gets or sets the product type
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the product sub type
        /// </summary>
        [JsonProperty("sub_type")]
        public string SubType { get; set; }

        /// <summary>
        /// Gets or sets the hierarchy levels, e.g. "level_4"
        /// </summary>
        [JsonProperty("hierarchy")]
        public IDictionary<string, string> Hierarchy { get; set; } = new Dictionary<string, string>();

        /// <summary>
        /// Gets or sets the product attributes, e.g. "supplier" and "brand"
        /// </summary>
        [JsonProperty("attributes")]
        public IDictionary<string, object> Attributes { get; set; } = new Dictionary<string, object>();

        /// <summary>
        /// Gets or sets the approvals and certifications
        /// </summary>
        [JsonProperty("approvals_and_certifications")]
        public ApprovalsAndCertificationsModel ApprovalsAndCertifications { get; set; }

        /// <summary>
        /// Gets or sets the geometry data
        /// </summary>
        [JsonProperty("geometry")]
        public GeometryModel Geometry { get; set; } = new GeometryModel();
    }

    /// <summary>
    /// The approvals of a product and whether it has an EPD
    /// </summary>
    public sealed class ApprovalsAndCertificationsModel
    {
        public IEnumerable<string> approvals { get; set; } = new List<string>();

        public bool epd { get; set; }
    }
}
