/*
 * Turns an integer indicator into an arrow icon: 1 gives the up icon, 2 the down icon, and 0 or
 * any other number an empty string, so no icon is drawn.
 */
using System;
using System.Globalization;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class IndicatorToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed int, so a null, a long or any other type makes this
            // unboxing cast throw.
            var indicator = (int) value;

            switch (indicator)
            {
                case 0:
                    return string.Empty;
                case 1:
                    return Icons.IndicatorUp;
                case 2:
                    return Icons.IndicatorDown;
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
