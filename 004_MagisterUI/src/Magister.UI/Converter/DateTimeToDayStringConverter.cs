/*
 * Shows the day of the month of a date. When a weekday number is passed as parameter, it shows
 * that weekday in the same Sunday-started week instead.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class DateTimeToDayStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date))
                return string.Empty;
            if (parameter != null)
                date = date.AddDays(int.Parse((string) parameter) - (int) date.DayOfWeek);
            return date.Day.ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
