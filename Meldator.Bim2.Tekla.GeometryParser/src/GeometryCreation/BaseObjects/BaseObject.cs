using System.Collections.Generic;
using Meldator.Bim2.Common.Models.ProductModel.Bim.Part;
using Tekla.Common.Geometry;
using Tekla.Structures.Geometry3d;

namespace Meldator.Bim2.Tekla.GeometryParser.GeometryCreation.BaseObjects
{
    /// <summary>
    /// Shared state for geometry pieces that are turned into model parts; derived classes supply
    /// Create and report success through its result.
    /// </summary>
    public abstract class BaseObject : BaseObjectInterface
    {  
        /// <summary>
        /// The position where the command has been inserted.
        /// </summary>
        public Vector3 InsertionPoint { get; set; }

        /// <summary>
        /// Will be used for Part Name upon conversion to .Net
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The type of corresponding component
        /// </summary>
        public ComponentType Type { get; set; }

        /// <summary>
        /// The connection of potential casted cutouts with the according object
        /// </summary>
        public List<BaseObject> Cutouts { get; set; } = new List<BaseObject>();

        /// <summary>
        /// The Class the Tekla part gets.
        /// </summary>
        public string Class { get; set; } = "1";

        /// <summary>
        /// Rotations that are applied to the points of the object after positioning.
        /// </summary>
        public Matrix existingRotations { get; set; } = new Matrix();

        /// <summary>
        /// The coordinate system of the object.
        /// </summary>
        public CoordinateSystem CoordinateSystem { get; set; }

        /// <summary>
        /// Abstract method to create objects; must be implemented by derived classes.
        /// Returns true of false to indicate if the creation was successful.
        /// </summary>
        /// <param name="InsertionPoint">the point at which the command has been inserted</param>
        /// <returns></returns>
        public abstract bool Create(Vector3 InsertionPoint);
    }
}
