using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Converters.Bim;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Component that represent the concrete classe over the component type inside a Bim Model
    /// It is based on the Json representation of the Component type
    /// </summary>
    [JsonConverter(typeof(ComponentConverter))]
    public abstract class Component
    {
        /// <summary>
        /// Gets the type of the components
        /// </summary>
        [JsonProperty("type")]
        public abstract ComponentType Type { get; }

        /// <summary>
        /// Gets or sets the components used to represent cutting geometry
        /// </summary>
        [JsonProperty("cutout")]
        public List<Component> Cutout { get; set; }

        /// <summary>
        /// Gets or sets the origins
        /// </summary>
        [JsonProperty("origin")]
        public IEnumerable<Origin> Origins { get; set; } = null;
    }
}
