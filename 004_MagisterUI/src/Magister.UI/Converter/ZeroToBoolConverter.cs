/*
 * Binding converter that reports whether a numeric value is zero or absent; ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class ZeroToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // True for null or for any value that Convert.ToInt32 turns into 0; doubles are
            // rounded, so 0.4 also counts as zero while 1 gives false.
            return value == null || System.Convert.ToInt32(value) == 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
