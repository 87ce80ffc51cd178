/*
 * Date helpers: a week number from the current culture's calendar rules, and a status text telling
 * when data was last synchronized or that none exists.
 */
using Magister.Core.Resource;
using System;
using System.Globalization;

namespace Magister.Core.Helper
{
    public static class CalendarHelper
    {
        public static int GetWeekOfYearX(this DateTime date)
        {
            DateTimeFormatInfo dateInfo = DateTimeFormatInfo.CurrentInfo;
            // The week rule and first weekday come from the current culture, so one date can give
            // different numbers under different cultures.
            int weekOfYear = dateInfo.Calendar.GetWeekOfYear(date, dateInfo.CalendarWeekRule, dateInfo.FirstDayOfWeek);

            return weekOfYear;
        }

        public static string FormatLastSynchronized(DateTime lastSynchronized)
        {
            if (lastSynchronized == DateTime.MinValue)
            {
                return ViewModelResourceStrings.LASTSYNCHRONIZED_NO_DATA_FOUND;
            }

            // Converted to local time and shown as day-month with 24-hour time, without a year.
            string result = ViewModelResourceStrings.LASTSYNCHRONIZED_UPDATED_ON + " " + lastSynchronized.ToLocalTime().ToString("dd-MM HH:mm", System.Globalization.CultureInfo.DefaultThreadCurrentCulture);
            return result;
        }
    }
}
