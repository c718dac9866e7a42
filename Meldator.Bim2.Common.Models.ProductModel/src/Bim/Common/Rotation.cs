namespace Meldator.Bim2.Common.Models.ProductModel.Bim.Common
{
    /// <summary>
    /// Represent a Vector3 as euler angles
    /// </summary>
    public sealed class Rotation
    {
        /// <summary>
        /// Gets or sets the alpha rotation
        /// </summary>
        public double Alpha { get; set; } = 0d;

        /// <summary>
        /// Gets or sets the beta rotation
        /// </summary>
        public double Beta { get; set; } = 0d;

        /// <summary>
        /// Gets or sets the gamma rotation
        /// </summary>
        public double Gamma { get; set; } = 0d;

        /// <summary>
        /// Constructor
        /// </summary>
        public Rotation()
        {
        }

        /// <summary>
        /// Ctor
        /// </summary>
        /// <param name="alpha">rotation angle about z axis, in degrees</param>
        /// <param name="beta">rotation angle about y axis, in degrees</param>
        /// <param name="gamma">rotation angle about x axis, in degrees</param>
        public Rotation(double alpha, double beta, double gamma)
        {
            // Angles are stored as given with no range check or wrapping, so 370 and 10 stay
            // distinct. The parameterless constructor leaves all three at 0.
            Alpha = alpha;
            Beta = beta;
            Gamma = gamma;
        }
    }
}
