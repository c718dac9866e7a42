using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Represents a revolution surface/volume
    /// </summary>
    public sealed class Revolve : Component
    {
        /// <summary>
        /// Gets the type of the Component 
        /// </summary>
        public override ComponentType Type => ComponentType.Revolution;

        /// <summary>
        /// Gets or sets the profile to rotate
        /// </summary>
        [JsonProperty("profile")]
        public List<ProfilePoint> Profile { get; set; }

        /// <summary>
        /// Gets or sets the axis origin
        /// </summary>
        public Point3D AxisOrigin { get; set; } = new Point3D();

        /// <summary>
        /// Gets or sets the sweep angle in degrees
        /// </summary>
        public double SweepAngle { get; set; }

        /// <summary>
        /// Gets or sets the direction of the axis
        /// </summary>
        public Point3D AxisDirections { get; set; } = new Point3D();
    }
}
