using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Represent a Loft that is a surface between polyline profiles
    /// </summary>
    public sealed class Loft : Component
    {
        /// <summary>
        /// Gets the Component type 
        /// </summary>
        public override ComponentType Type => ComponentType.Loft;

        /// <summary>
        /// Gets or sets the profiles
        /// </summary>
        [JsonProperty("profile")]
        public IEnumerable<List<ProfilePoint>> Profiles { get; set; }
    }
}
