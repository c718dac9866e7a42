using System.Collections.Generic;
using Newtonsoft.Json;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Common
{
    /// <summary>
    /// Origin with global rotation and translation.This represent the position of an element inside space.
    /// It represent the change of coordinate system performed by rotating and translating all the element points.
    /// </summary>
    public sealed class Origin
    {
        /// <summary>
        /// Gets or sets the Origin x coordinate
        /// </summary>
        public double X { get; set; } = 0d;

        /// <summary>
        /// Gets or sets the Origin y coordinate
        /// </summary>
        public double Y { get; set; } = 0d;

        /// <summary>
        /// Gets or sets the origin z coordinate
        /// </summary>
        public double Z { get; set; } = 0d;

        /// <summary>
        /// Gets or sets the LIST of <see cref="Rotation"/>
        /// </summary>
        [JsonProperty("Rotation")]
        public List<Rotation> Rotations { get; set; } = new List<Rotation>();

        /// <summary>
        /// Contructor
        /// </summary>
        public Origin()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="x">translation along the x axis of the global coordinate system</param>
        /// <param name="y">translation along the y axis of the global coordinate system</param>
        /// <param name="z">translation along the z axis of the global coordinate system</param>
        public Origin(double x, double y, double z)
        {
            // Rotations keeps the empty list from its initializer here, so it is never null
            // through this constructor.
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="x">translation along the x axis of the global coordinate system</param>
        /// <param name="y">translation along the y axis of the global coordinate system</param>
        /// <param name="z">translation along the z axis of the global coordinate system</param>
        /// <param name="rotations">List of rotations</param>
        public Origin(double x, double y, double z, List<Rotation> rotations) : this(x, y, z)
        {
            // The caller's list is stored, not copied, so later changes to it show up in this
            // origin. Passing null makes Rotations null, unlike the other constructors. In JSON
            // the list is read from the singular key "Rotation".
            Rotations = rotations;
        }
    }
}
