using System;
using System.Collections.Generic;
using System.Linq;
using Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint;

namespace Meldator.Bim2.Common.Framework.MeldatorConverters
{
    public static class InsertionPointHelper
    {
        /// <summary>
        /// Selects the available points' default point, e.g. {"z_max", "y_min", "x_max"}, and sets the
        /// insertion point number and the point's offset in the insertion box from it. Without a
        /// default point the selection stays as it is.
        /// </summary>
        public static void SetDefaultInsertionPoint(this Models.ProductModel.InsertionPoint.InsertionPoint insertionPoint)
        {
            var defaultPoint = insertionPoint.AvailablePoints?.DefaultPoint;
            if (defaultPoint == null)
            {
                return;
            }
            insertionPoint.SetInsertionPoint(defaultPoint);
        }

        /// <summary>
        /// Selects the point of the given levels, e.g. {"z_max", "y_min", "x_max"}, and sets the
        /// insertion point number and the point's offset in the insertion box from it.
        /// </summary>
        public static void SetInsertionPoint(this Models.ProductModel.InsertionPoint.InsertionPoint insertionPoint, IEnumerable<string> levels)
        {
            Location Level(string axis) => (Location)Enum.Parse(typeof(Location),
                levels.First(x => x.StartsWith(axis + "_")).Substring(2), true);
            var z = Level("z");
            var position = InsertionPointPositionHelper.GetInsertionPoint(Level("x"), Level("y"));

            var selected = insertionPoint.SelectedInsertionPoint;
            selected.Clear();
            selected.IsMin = z == Location.Min;
            selected.IsMid = z == Location.Mid;
            selected.IsMax = z == Location.Max;
            position.Set(selected, z);

            insertionPoint.InsertionPointNumber = position.GetAsString();
            if (insertionPoint.InsertionBox != null)
            {
                insertionPoint.Offset = position.CalculateOffset(insertionPoint.InsertionBox, z);
            }
        }
    }
}
