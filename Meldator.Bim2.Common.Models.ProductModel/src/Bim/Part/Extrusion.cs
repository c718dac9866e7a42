using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Represent an extrusion defined by an polylin profile and a path.The polyline profile is extruded along the path curve.
    /// The profile path should be parallel to xy plane, with origin at (0,0,0)
    /// </summary>
    public sealed class Extrusion : Component
    {
        /// <summary>
        /// Gets the Component type 
        /// </summary>
        public override ComponentType Type => ComponentType.Extrusion;

        /// <summary>
        /// Gets or sets the profile to extrude
        /// </summary>
        [JsonProperty("profile")]
        public List<ProfilePoint> Profile { get; set; }

        /// <summary>
        /// Gets or sets the path to extrude the profile over
        /// </summary>
        [JsonProperty("path")]
        public List<ProfilePoint> Path { get; set; }

        /// <summary>
        /// Gets or sets the length of the extrusion.If a length is present it overrides the path length
        /// </summary>
        [JsonProperty("length")]
        public double Length { get; set; }
    }
}
