/*
 * Formats a bound DateTime with one of three bindable format strings, chosen by comparing the date
 * with AppDateTime.Now: same calendar day, same year, or anything else. A stage whose format is
 * null or whitespace is skipped, so the check falls through to the next one. A non-DateTime value,
 * or reaching the last stage with no DefaultFormat, gives an empty string.
 */
using System;
using System.Globalization;
using DravaRel.Utils.Services;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class TodayAwareGenericDateFormatConverter : BindableObject, IValueConverter
    {
        public static readonly BindableProperty SameDayFormatProperty = BindableProperty.Create(nameof(SameDayFormat), typeof(string), typeof(TodayAwareGenericDateFormatConverter));
        public static readonly BindableProperty SameYearFormatProperty = BindableProperty.Create(nameof(SameYearFormat), typeof(string), typeof(TodayAwareGenericDateFormatConverter));
        public static readonly BindableProperty DefaultFormatProperty = BindableProperty.Create(nameof(DefaultFormat), typeof(string), typeof(TodayAwareGenericDateFormatConverter));

        public string SameDayFormat
        {
            get { return (string)GetValue(SameDayFormatProperty); }
            set { SetValue(SameDayFormatProperty, value); }
        }

        public string SameYearFormat
        {
            get { return (string)GetValue(SameYearFormatProperty); }
            set { SetValue(SameYearFormatProperty, value); }
        }
        public string DefaultFormat
        {
            get { return (string)GetValue(DefaultFormatProperty); }
            set { SetValue(DefaultFormatProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime date)
            {
                // The day check ignores the time of day. A same-day date with no SameDayFormat
                // then meets the year rule and uses SameYearFormat if that is set.
                if (date.Date == AppDateTime.Now.Date && !string.IsNullOrWhiteSpace(SameDayFormat))
                {
                    return date.ToString(SameDayFormat, culture);
                }
                else if (date.Year == AppDateTime.Now.Year && !string.IsNullOrWhiteSpace(SameYearFormat))
                {
                    // This branch also catches today's date when SameDayFormat is blank. With
                    // formats "HH:mm", "d MMM" and "d MMM yyyy", a date from today shows its time,
                    // one earlier this year its day and month, and one from last year adds the
                    // year.
                    return date.ToString(SameYearFormat, culture);
                }
                else if (!string.IsNullOrWhiteSpace(DefaultFormat))
                {
                    // Dates from other years always land here, as does any date whose earlier
                    // stages had blank formats.
                    return date.ToString(DefaultFormat, culture);
                }
                else
                {
                    // Reached only when every applicable format is blank, so the binding shows
                    // nothing rather than a default ToString.
                    return string.Empty;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
