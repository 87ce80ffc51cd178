/*
 * Returns Colors.PrimaryDefault when the bound DateTime falls on the weekday given as converter
 * parameter, and Colors.Transparent otherwise or for any non-DateTime value; ConvertBack throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;
using Magister.UI.Extension;

namespace Magister.UI.Converter
{
    public class SelectedDayToCurrentColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be a string holding a DayOfWeek number, Sunday being 0; for
            // example, "1" with a Monday date yields PrimaryDefault.
            if (value is DateTime date && parameter != null && int.Parse((string) parameter) == (int) date.DayOfWeek)
                return Colors.PrimaryDefault;
            return Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
