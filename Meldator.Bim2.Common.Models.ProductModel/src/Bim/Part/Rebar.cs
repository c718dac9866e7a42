using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Rebar Component
    /// </summary>
    public sealed class Rebar : Component
    {
        /// <summary>
        /// Gets the type of the Component
        /// </summary>
        public override ComponentType Type => ComponentType.Rebar;

        /// <summary>
        /// Gets or sets the path bend code
        /// </summary>
        [JsonProperty("path_bend_code")]
        public string PathBendCode { get; set; }
        
        /// <summary>
        /// Gets or sets if to use the rebar function
        /// </summary>
        [JsonProperty("rebar_function")]
        public bool UseRebarFunction { get; set; }

        /// <summary>
        /// Gets or sets the anchor head
        /// </summary>
        [JsonProperty("anchor_head")]
        public Component AnchorHead { get; set; }

        /// <summary>
        /// Gets or sets if the anchor head position is at the end
        /// </summary>
        [JsonProperty("anchor_head_position_end")]
        public bool IsAnchorHeadPositionEnd { get; set; } = false;
    }
}
