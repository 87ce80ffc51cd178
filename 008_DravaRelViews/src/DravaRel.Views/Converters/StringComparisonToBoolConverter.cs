/*
 * Returns true when the bound value's ToString text equals the parameter string, compared
 * ordinally and case-sensitively. A null value matches only a null parameter, and a non-string
 * parameter makes the cast throw.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class StringComparisonToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var valuestring = value?.ToString();
            return valuestring == (string)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
