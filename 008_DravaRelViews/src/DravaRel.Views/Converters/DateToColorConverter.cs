/*
 * Colors a bound DateTime with the darker primary color when its date equals today's date from
 * AppDateTime.Now, and grey otherwise; the time of day is ignored on both sides.
 */
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class DateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime timeNow = AppDateTime.Now;

            return ((DateTime)value).Date == timeNow.Date ? Colors.PrimaryDarker : Colors.Grey700;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
