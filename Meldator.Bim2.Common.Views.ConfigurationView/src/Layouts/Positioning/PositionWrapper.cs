using Meldator.Bim2.Common.Models.GenericUiModel;

using Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint;

namespace Meldator.Bim2.Common.Views.ConfigurationView.Layouts.Positioning
{
    /// <summary>
    /// Pairs a marker's level with its position so one object can be passed as a single binding
    /// value to the insertion-point visibility check.
    /// </summary>
    public class PositionWrapper
    {
        /// <summary>
        /// Level of the positionning {<see cref="Location.Min"/>, <see cref="Location.Mid"/>, <see cref="Location.Max"/>}
        /// <value>
        /// <para><see cref="Location"/></para>
        /// </value>
        /// </summary>
        public Location Level { get; set; }

        /// <summary>
        /// Position in Levels
        /// <value>
        /// <para><see cref="InsertionPointPosition"/></para>
        /// </value>
        /// </summary>
        public InsertionPointPosition Position { get; set; }
    }
}
