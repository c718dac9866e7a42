/*
 * WPF multi-binding converter that joins every bound value after the first with dots into a key
 * and looks that key up in the Translation bound first.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Meldator.Bim2.Common.Api.TranslationApi.Converters {
    public class TranslationMultiValueConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values.Length <= 1) {
                return "invalid translation";
            }
            var translation = values.ElementAt(0) as Translation;
            if (translation == null) {
                throw new ArgumentException($"Translation expected at 0");
            }

            // Values [t, "gui_general", "Save"] give "gui_general.Save"; a null value becomes an
            // empty segment, so [t, "gui_general", null] gives "gui_general.".
            var key = string.Join(".", values.Skip(1).Select(x => x?.ToString()));

            return translation[key];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
