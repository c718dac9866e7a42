using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.General;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel
{
    /// <summary>
    /// A multi-part solution: the products it is made of and the points it overrides on them
    /// </summary>
    public sealed class Solution
    {
        [JsonProperty("product_key")]
        public string ProductKey { get; set; }

        [JsonProperty("calculation_standard")]
        public string CalculationStandard { get; set; }

        [JsonProperty("general")]
        public GeneralModel General { get; set; }

        [JsonProperty("elements")]
        public IEnumerable<Element> Elements { get; set; }

        /// <summary>
        /// The insertion points of the whole solution, around all its products
        /// </summary>
        [JsonProperty("insertion_points")]
        public InsertionPoint.InsertionPoint InsertionPoint { get; set; }

        [JsonProperty("override_chaining_point")]
        public bool OverrideChainingPoint { get; set; }

        [JsonProperty("chaining_point")]
        public ChainingPoint ChainingPoint { get; set; }

        [JsonProperty("override_measurement_points")]
        public bool OverrideMeasurementPoint { get; set; }

        [JsonProperty("measurement_points")]
        public IEnumerable<Point3D> MeasurementPoints { get; set; }

        [JsonProperty("override_default_point")]
        public bool OverrideDefaultPoint { get; set; }
    }

    /// <summary>
    /// One product of a solution, placed at its origin, with its accessories
    /// </summary>
    public sealed class Element
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("reference")]
        public string Reference { get; set; }

        [JsonProperty("origin")]
        public Origin Origin { get; set; }

        [JsonProperty("override_default_point")]
        public bool OverrideDefaultPoint { get; set; }

        [JsonProperty("default_point")]
        public IEnumerable<string> DefaultPoint { get; set; }

        [JsonProperty("use_element_attributes")]
        public bool UseElementAttributes { get; set; }

        [JsonProperty("accessories")]
        public IEnumerable<Element> Accessories { get; set; }
    }
}
