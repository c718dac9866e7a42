namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Common
{
    /// <summary>
    /// Rebar segment with parameterized rebar segment logic
    /// </summary>
    public class RebarSegment
    {
        /// <summary>
        /// Gets or sets the start point of the rebar segment
        /// </summary>
        public Point3D StartPoint { get; set; } = new Point3D();

        /// <summary>
        /// Gets or sets the end point of the rebar segment
        /// </summary>
        public Point3D EndPoint { get; set; } = new Point3D();

        /// <summary>
        /// Gets or sets the corner point of the rebar segment
        /// </summary>
        public Point3D CornerPoint { get; set; } = new Point3D();

        /// <summary>
        /// Gets or sets the bend diameter of the rebar segment
        /// </summary>
        public double BendDiameter { get; set; } = 0;

        /// <summary>
        /// Gets or sets the delta angle of the rebar segment
        /// </summary>
        public double DeltaAngle { get; set; } = 0;

        /// <summary>
        /// Gets or sets the length of the rebar segment
        /// </summary>
        public double Length { get; set; } = 0;

        /// <summary>
        /// Gets or sets the center point of the rebar segment
        /// </summary>
        public Point3D CenterPoint { get; set; } = new Point3D();

        /// <summary>
        /// Returns the type of the rebar segment
        /// </summary>
        public RebarSegmentType Type { get; }

        /// <summary>
        /// Ctor with type
        /// </summary>
        /// <param name="Type">type of the rebar segment</param>
        public RebarSegment(RebarSegmentType Type)
        {
            // Type can only be set here, so a segment never changes kind. With no parameterless
            // constructor, Json.NET builds it through this one, matching the parameter by name.
            // All points start at (0,0,0), and diameter, angle and length at 0.
            this.Type = Type;
        }
    }
}
