/*
 * Extension methods on DateTime that find week and month boundaries; the week methods shift by
 * whole days and keep the time of day, while the month methods return dates at midnight.
 */
using System;
using System.Globalization;

namespace Magister.Api.Extension
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            int diff = (int)dt.DayOfWeek - (int)startOfWeek;
            // Example: a Wednesday (3) with startOfWeek Monday (1) gives 2, so it moves back to
            // Monday; a Sunday (0) gives -1, which becomes 6.
            if (diff < 0)
            {
                diff += 7;
            }

            return dt.AddDays(-1 * diff);
        }

        public static DateTime EndOfWeek(this DateTime dt, DayOfWeek endOfWeek)
        {
            int diff = (int)endOfWeek - (int)dt.DayOfWeek;

            // Example: endOfWeek Sunday (0) from a Wednesday (3) gives -3, and adding 7 moves four
            // days forward.
            if (diff < 0)
            {
                diff += 7;
            }

            return dt.AddDays(diff);
        }

        public static int NumerOfDaysInAWeek(this DateTime dt)
        {
            // Ignores dt and counts the day names of the current culture.
            return DateTimeFormatInfo.CurrentInfo.DayNames.Length;
        }

        public static DateTime FirstDayOfMonth(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, 1);
        }

        public static DateTime LastDayOfMonth(this DateTime dateTime)
        {
            return new DateTime(dateTime.Year, dateTime.Month, DateTime.DaysInMonth(dateTime.Year, dateTime.Month));
        }
    }
}
