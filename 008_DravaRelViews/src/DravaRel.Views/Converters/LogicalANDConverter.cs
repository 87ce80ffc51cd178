/*
 * Returns true when every bound value converts to true through Convert.ToBoolean, where null
 * counts as false; an empty array gives true, and a null array throws.
 */
using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class LogicalANDConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return values.All(System.Convert.ToBoolean);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
