using DravaRel.Utils;
using DravaRel.Utils.Services;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class PeriodToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Compares End with AppDateTime.Now including the time of day, so an end equal to now
            // still counts as true.
            Period period = (Period)value;

            return period.End >= AppDateTime.Now;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
