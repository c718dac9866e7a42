using System;
using System.Globalization;
using System.Windows.Data;

namespace Meldator.Bim2.Common.Views.ConfigurationView.Converters
{
    /// <summary>
    /// Converter for Rotation ControlView
    /// </summary>
    public class AngleConverter : IValueConverter
    {
        /// <summary>
        /// Normalizes the angle.
        /// </summary>
        /// <param name="angle">The angle.</param>
        /// <returns></returns>
        public static double NormalizeAngle(double angle)
        {
            // normalize into 0 to 360
            angle %= 360;
            // The C# remainder keeps the sign of the dividend, so negative inputs stay negative
            // after the modulo; for example -90 % 360 is -90, and adding 360 gives 270.
            if (angle < 0)
            {
                // A single addition is enough because the remainder is already greater than -360.
                angle += 360;
            }

            // Result is in [0, 360); 360 becomes 0 and 450 becomes 90.
            return angle;
        }

        /// <summary>
        /// Convert angle to -180 +180 range to 0-360
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is int ? NormalizeAngle((int)value) : (object)0;

        /// <summary>
        /// Parses the value as an integer angle and normalizes it into the 0-360 range.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only whole-number text is accepted, so "45.5" fails and falls back to zero; a null
            // value throws here because ToString is called on it.
            if (int.TryParse(value.ToString(), out int result))
            {
                return NormalizeAngle(result);
            }

            // Unparsable text yields 0 degrees as a double, matching the type returned on success.
            return 0d;
        }
    }
}
