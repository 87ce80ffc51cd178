/*
 * Turns a bound DateTime into a day label: the later label when its date is today, the tomorrow
 * label for the next day, otherwise the weekday name with its first character raised.
 */
using DravaRel.Utils;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class DateTimeToStraksTomorrowDayFormatStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the date part counts, so any time on today's date selects the later label; a
            // non-DateTime value makes the cast throw.
            DateTime valueDate = ((DateTime)value).Date;

            return valueDate == AppDateTime.Today
                ? AppResources.LaterLabel
                : valueDate == AppDateTime.Today.AddDays(1) ? AppResources.TomorrowLabel : valueDate.ToString("dddd").FirstCharToUpper(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
