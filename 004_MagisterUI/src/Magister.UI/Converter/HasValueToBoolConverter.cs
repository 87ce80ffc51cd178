/*
 * Tells whether a bound value counts as present: non-empty text, an int above zero, or otherwise
 * any non-null value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class HasValueToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string text)
                return !string.IsNullOrEmpty(text);
            // Zero and negative ints count as absent. Other numeric types, such as long, only need
            // to be non-null.
            if (value is int number)
                return number > 0;
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
