using Meldator.Bim2.Common.Models.ProductModel.Bim.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Part
{
    /// <summary>
    /// Represent a Point3D with a type extension
    /// </summary>
    public sealed class ProfilePoint : Point3D
    {
        /// <summary>
        /// Ctor
        /// </summary>
        public ProfilePoint() : base()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="point">point type</param>
        /// <param name="type">type of the point</param>
        public ProfilePoint(Point3D point, ProfilePointType type) : base()
        {
            // Coordinates are copied, so later changes to point do not affect this one; a null
            // point throws.
            X = point.X;
            Y = point.Y;
            Z = point.Z;
            // When "Type" is missing from JSON it stays PolyLine_Point, the first member; when
            // present it is read as the member name, e.g. "Arc_end_point".
            Type = type;
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="point">point of profileType</param>
        public ProfilePoint(ProfilePoint point) : base()
        {
            X = point.X;
            Y = point.Y;
            Z = point.Z;
            // Only + is redefined here: ProfilePoint + Point3D keeps a's Type, while subtraction
            // falls back to Point3D's operator and returns a plain Point3D with no Type.
            Type = point.Type;
        }

        /// <summary>
        /// Gets or sets the type of the profile point
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ProfilePointType Type { get; set; }

        /// <summary>
        /// Overrided + operator
        /// </summary>
        /// <param name="a">a point or vector</param>
        /// <param name="b">a point or vector</param>
        /// <returns>a translated point with a type extensions</returns>
        public static ProfilePoint operator +(ProfilePoint a, Point3D b) => new ProfilePoint { X = a.X + b.X, Y = a.Y + b.Y, Z = a.Z + b.Z, Type = a.Type };

        /// <summary>
        /// Enum with profile point type
        /// </summary>
        public enum ProfilePointType
        {
            /// <summary>
            /// Represents a point in the polyline representing and profile and path
            /// </summary>
            PolyLine_Point,
            
            /// <summary>
            /// Represents the end of a circle arc(like an offset element from the starting point)
            /// </summary>
            Arc_end_point,
            
            /// <summary>
            /// Represents the end of the center of acircle arc (like an offset element from the starting point)
            /// </summary>
            Arc_center_point,
        };
    }
}
