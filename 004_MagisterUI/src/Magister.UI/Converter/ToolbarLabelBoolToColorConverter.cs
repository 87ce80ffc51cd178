/*
 * Maps a bound bool to a label colour: true gives Colors.White, while false, null or a non-bool
 * value gives Colors.Grey400. ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Magister.UI.Extension;

namespace Magister.UI.Converter
{
    public class ToolbarLabelBoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Colors.White : Colors.Grey400;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
