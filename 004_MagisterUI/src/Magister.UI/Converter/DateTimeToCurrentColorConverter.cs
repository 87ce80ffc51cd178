/*
 * Picks the text color for a day cell from a bound date and a weekday number given as the
 * parameter. A date on that weekday gets white. Otherwise the cell gets the primary color when the
 * weekday is today and the date is in today's week. Every other case, including a null value or
 * parameter, gets black.
 */
using System;
using System.Globalization;
using Magister.Api.Helper;
using Magister.UI.Extension;
using Xamarin.Forms;
using Colors = Magister.UI.Extension.Colors;

namespace Magister.UI.Converter
{
    public class DateTimeToCurrentColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return Colors.Black;

            if (parameter != null)
            {
                // The parameter is the weekday as text in DayOfWeek numbering, with Sunday as 0.
                // For example "3" means Wednesday, and a non-numeric string makes int.Parse throw.
                var day = int.Parse((string) parameter);
                var date = (DateTime) value;
                if (day == (int) date.DayOfWeek)
                    return Colors.White;

                // Als de datum in de huidige week en de dag dezelfde is van nu, dan kleur 'primary'.
                if ((int) DateTime.Now.DayOfWeek == day && DateTimeHelper.GetWeekOfYear(DateTime.Now) == DateTimeHelper.GetWeekOfYear(date))
                    return Colors.PrimaryDefault;
                return Colors.Black;
            }

            return Colors.Black;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
