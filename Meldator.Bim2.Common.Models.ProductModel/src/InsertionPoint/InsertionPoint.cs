using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.InsertionPoint
{
    /// <summary>
    /// Where a product is inserted: its insertion box, the points it offers, the chosen one and its offset and rotation
    /// </summary>
    public sealed class InsertionPoint
    {
        /// <summary>
        /// Gets or sets the box the insertion points lie on
        /// </summary>
        [JsonProperty("insertion_box")]
        public Cuboid InsertionBox { get; set; }

        /// <summary>
        /// Gets or sets the points the product can be inserted at, with the default one
        /// </summary>
        [JsonProperty("available_points")]
        public AvailablePoints AvailablePoints { get; set; } = new AvailablePoints();

        /// <summary>
        /// Gets or sets the chosen point
        /// </summary>
        [JsonProperty("selected_insertion_point")]
        public AvailablePoints SelectedInsertionPoint { get; set; } = new AvailablePoints();

        /// <summary>
        /// Gets or sets the chosen point's position in the insertion box, in meter
        /// </summary>
        [JsonProperty("offset")]
        public Point3D Offset { get; set; }

        /// <summary>
        /// Gets or sets the offset the user adds
        /// </summary>
        [JsonProperty("manual_offset")]
        public Point3D ManualOffset { get; set; }

        /// <summary>
        /// Gets or sets the rotation about the insertion direction, in degrees
        /// </summary>
        [JsonProperty("rotation_angle")]
        public int RotationAngle { get; set; }

        /// <summary>
        /// Gets or sets the chosen point's "YX" code
        /// </summary>
        [JsonProperty("insertion_point_number")]
        public string InsertionPointNumber { get; set; }
    }
}
