/*
 * Value converter that returns a string as it is, null as empty text, and any other value as its
 * items joined with a comma and a space.
 */
using System;
using System.Collections;
using System.Globalization;
using Xamarin.Forms;
using System.Linq;

namespace Magister.UI.Converter
{
    public class CommaToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text || value == null)
                return value ?? string.Empty;
            // A list of 1, 2 and 3 gives "1, 2, 3". A value that is not IEnumerable throws
            // InvalidCastException.
            return string.Join(", ", ((IEnumerable) value).Cast<object>());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
