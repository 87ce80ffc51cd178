/*
 * Maps a bound bool to a status colour: true gives Colors.SuccessDefault, while false, null or a
 * non-bool value gives Colors.DangerDefault. ConvertBack throws, so only one-way bindings work.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Magister.UI.Extension;

namespace Magister.UI.Converter
{
    public class VerantwoordVerlofToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Colors.SuccessDefault : Colors.DangerDefault;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
