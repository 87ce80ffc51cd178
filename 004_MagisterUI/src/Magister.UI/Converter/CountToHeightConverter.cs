/*
 * Turns an item count into a height by multiplying it by a row height from the parameter, or by 50
 * when no parameter is given.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class CountToHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var rijHoogte = parameter == null ? 50 : System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture);
            // A count of 4 with parameter "40" gives 160.0. A null value gives 0.
            return value == null ? 0 : System.Convert.ToInt32(value) * rijHoogte;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
