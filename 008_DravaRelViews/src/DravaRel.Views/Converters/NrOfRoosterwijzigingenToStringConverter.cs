/*
 * Chooses the schedule-change count text: zero uses the no-changes label, one the singular label,
 * and any other count, negatives included, the plural label, with the count as the format
 * argument.
 */
using DravaRel.ViewModels.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class NrOfRoosterwijzigingenToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value is unboxed directly, so null or a non-int value throws instead of reaching
            // a label.
            if ((int)value == 0)
            {
                return string.Format(AppResources.NoRoosterwijzigingenLabel);
            }

            if ((int)value == 1)
            {
                return string.Format(AppResources.SingleRoosterwijzigingenLabel, (int)value);
            }

            return string.Format(AppResources.MultiRoosterwijzigingenLabel, (int)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
