using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.InsertionPoint;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Styles;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim
{
    /// <summary>
    /// The Bim model of the product 
    /// </summary>
    public sealed class BimModel
    {
        /// <summary>
        /// Gets or sets if the component is a multi part
        /// </summary>
        [JsonProperty("multipart_type")]
        public MultiPartType MultiPart { get; set; } = MultiPartType.None;

        /// <summary>
        /// Gets or sets the model origin point in global coordinates
        /// </summary>
        [JsonProperty("origin")]
        public Common.Origin Origin { get; set; } = new Common.Origin();

        /// <summary>
        /// Gets or sets the Insertion points of the bim model
        /// </summary>
        [JsonProperty("insertion_points")]
        public InsertionPoint.InsertionPoint InsertionPoint { get; set; }

        /// <summary>
        /// Gets or sets the solutions of the bim model
        /// </summary>
        [JsonProperty("solution")]
        public IEnumerable<Solution> Solutions { get; set; } = null;

        /// <summary>
        /// Gets or sets the chaining point
        /// </summary>
        [JsonProperty("chaining_point")]
        public ChainingPoint ChainingPoint { get; set; }

        /// <summary>
        /// Gets or sets the measurment point
        /// </summary>
        [JsonProperty("measurement_points")]
        public List<Point3D> MeasurementPoints { get; set; }

        /// <summary>
        /// Gets or sets the parts of the bim model
        /// </summary>
        [JsonProperty("parts")]
        public IDictionary<string, Component> Parts { get; set; }

        /// <summary>
        /// Gets or sets the logs of the bim model
        /// </summary>
        public LogModel Log { get; set; }

        /// <summary>
        /// Gets or sets the styles of the bim model
        /// </summary>
        public IDictionary<string, IEnumerable<string>> Styles { get; set; }

        /// <summary>
        /// Gets or sets the parts styling
        /// </summary>
        [JsonProperty("tekla_styles")]
        public TeklaStyles TeklaStyles { get; set; }

        /// <summary>
        /// Gets or sets the classifications
        /// </summary>
        public IDictionary<string, string> Classification { get; set; }
    }
}
