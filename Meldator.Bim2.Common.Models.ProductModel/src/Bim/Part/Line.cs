using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Represents a Line 
    /// </summary>
    public sealed class Line : Component
    {
        /// <summary>
        /// Gets the Component type 
        /// </summary>
        public override ComponentType Type => ComponentType.Line;

        /// <summary>
        /// Gets or sets the path
        /// </summary>
        [JsonProperty("path")]
        public List<ProfilePoint> Path { get; set; }
    }
}
