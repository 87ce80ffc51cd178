/*
 * Returns bold when the bound date falls in the current week and today is the weekday named by the
 * parameter; otherwise it returns no font attributes.
 */
using System;
using System.Globalization;
using Magister.Api.Helper;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class DateTimeToCurrentBoldConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is DateTime date) || parameter == null)
                return FontAttributes.None;

            // The parameter is a DayOfWeek number from 0 (Sunday) to 6 (Saturday), and non-numeric
            // text throws FormatException. Weeks are compared with DateTimeHelper.GetWeekOfYear
            // only, without checking the year.
            var day = int.Parse((string) parameter);
            return (int) DateTime.Now.DayOfWeek == day && DateTimeHelper.GetWeekOfYear(DateTime.Now) == DateTimeHelper.GetWeekOfYear(date)
                ? FontAttributes.Bold
                : FontAttributes.None;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
