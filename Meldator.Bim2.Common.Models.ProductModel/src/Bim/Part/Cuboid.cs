using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Represent a Cuboid defined by 2 cornes in space
    /// </summary>
    public sealed class Cuboid : Component
    {
        /// <summary>
        /// Gets the type of the component 
        /// </summary>
        public override ComponentType Type => ComponentType.Cuboid;

        /// <summary>
        /// Gets or sets the minimum corner in space
        /// </summary>
        [JsonProperty("min_point")]
        public Point3D MinPoint { get; set; }

        /// <summary>
        /// Gets or sets the maximum corner in space
        /// </summary>
        [JsonProperty("max_point")]
        public Point3D MaxPoint { get; set; }
    }
}
