using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Rotates a Component by a given angle around a direction. The rotation center will the that start point itself.
    /// </summary>
    public sealed class FreeRotation : Component
    {
        /// <summary>
        /// Gets the Component type 
        /// </summary>
        public override ComponentType Type => ComponentType.FreeRotation;

        /// <summary>
        /// Gets or sets the start point of the rotation direction
        /// </summary>
        public Point3D StartPoint { get; set; }

        /// <summary>
        /// Gets or sets the end point of the point of the rotation direction
        /// </summary>
        public Point3D EndPoint { get; set; }

        /// <summary>
        /// Gets or sets the rotation angle
        /// </summary>
        public double RotationAngle { get; set; }
    }
}
