/*
 * WPF multi-binding converter that turns a translation, a CAD name and an index string into a
 * lookup key of the form cad.<cad>.<indices>. When the three bound values are missing or of the
 * wrong type, it returns a message string instead of throwing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Meldator.Bim2.Common.Api.TranslationApi.Converters {
    public class CadMultiValueConverter : IMultiValueConverter {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture) {
            if (values.Length != 3) {
                return "3 arguments are required";
            }

            var translation = values.ElementAt(0) as ITranslation;
            if (translation == null) {
                return "argument(0) is not IDictionary<string, string>";
            }
            var cad = values.ElementAt(1) as string;
            if (cad == null) {
                return "argument(1) must be string (cad)";
            }
            var indices = values.ElementAt(2) as string;
            if (indices == null) {
                return "argument(2) must be string";
            }
            // For cad "Pipe" and indices "dn50" this asks for "cad.Pipe.dn50", which the indexer
            // lowercases and resolves against the CAD section.
            return translation["cad." + cad + "." + indices];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }
    }
}
