/*
 * Attribute giving each InsertionPointPosition its X and Y Location, which
 * InsertionPointPositionHelper reads.
 */
namespace Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint
{
    public class LocationAttribute : System.Attribute
    {
        public readonly Location X;

        public readonly Location Y;

        public LocationAttribute(Location x, Location y)
        {
            X = x;
            Y = y;
        }
    }
}
