/*
 * Maps a bound bool to a colour: true gives Colors.PrimaryDefault, while false, null or a non-bool
 * value gives Colors.Transparent. ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class StatusBoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Colors.PrimaryDefault : Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
