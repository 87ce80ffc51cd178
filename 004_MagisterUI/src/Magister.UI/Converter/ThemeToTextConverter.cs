/*
 * Turns a bound Theme into label text: "Donker" for Theme.Dark, and "Licht" for every other theme
 * value, for null and for non-Theme input. ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Magister.Api.Enum;

namespace Magister.UI.Converter
{
    public class ThemeToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Theme theme && theme == Theme.Dark ? "Donker" : "Licht";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
