/*
 * Lists the nine positions of a three-by-three grid, each tagged with a pair of Location values,
 * plus None, which has no tag.
 */
namespace Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint
{
    using Newtonsoft.Json;

    public enum InsertionPointPosition
    {
        /// <summary>
        /// The first argument goes from left to right and the second from bottom to top, so TopLeft
        /// is (Min, Max).
        /// </summary>
        [Location(Location.Min, Location.Max)] TopLeft,
        [Location(Location.Min, Location.Mid)] CenterLeft,
        [Location(Location.Min, Location.Min)] BottomLeft,

        [Location(Location.Mid, Location.Max)] TopCenter, 
        [Location(Location.Mid, Location.Mid)] CenterCenter,
        [Location(Location.Mid, Location.Min)] BottomCenter, 
    
        [Location(Location.Max, Location.Max)] TopRight,
        [Location(Location.Max, Location.Mid)] CenterRight,
        [Location(Location.Max, Location.Min)] BottomRight,

        None
    }

    public enum Location
    {
        Min,
        Mid,
        Max
    }
}
