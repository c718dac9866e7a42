using Meldator.Bim2.Common.Models.GenericUiModel.InsertionPoint;
using Meldator.Bim2.Common.Models.ProductModel.Bim;
using Meldator.Bim2.Common.Views.ConfigurationView.Layouts.Positioning;

using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Meldator.Bim2.Common.Views.ConfigurationView.Converters
{
    /// <summary>
    /// Expects values[0] to be the product's available points and values[1] the marker's
    /// PositionWrapper, and returns a bool for whether that marker should be shown.
    /// </summary>
    internal class InsertionPointVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the MultiBinding produces.The value DependencyProperty.UnsetValue indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of DependencyProperty.UnsetValue indicates that the converter did not produce a value, and that the binding will use the FallbackValue if it is available, or else will use the default value. A return value of Binding.DoNothing indicates that the binding does not transfer the value or use the FallbackValue or the default value.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than two values means the binding is misconfigured, so this throws rather than
            // hiding every marker.
            if (values.Length < 2)
            {
                throw new ArgumentOutOfRangeException("insertionpoint and ellipse position required");
            }

            //bindings failed nulls are passed

            if (values.Any(x => x == null))
            {
                // A null from a failed binding hides the marker instead of throwing.
                return false;
            }
            else
            {
                // Any value other than AvailablePoints in the first slot, such as an unset value
                // during loading, hides the marker.
                if (values.ElementAt(0) is not AvailablePoints insertionPoints)
                {
                    return false;
                }

                if (values.ElementAt(1) is not PositionWrapper ellipse)
                {
                    // A wrong type in the second slot is a binding mistake, so it throws.
                    throw new ArgumentException("ellipse position must be at 1");
                }

                return InsertionPointPositionHelper.IsSet(ellipse.Position, insertionPoints, ellipse.Level);
            }
        }

        /// <summary>
        /// Visibility is one-way; nothing writes back to the sources.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
