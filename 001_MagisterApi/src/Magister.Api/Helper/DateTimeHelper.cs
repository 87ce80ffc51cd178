using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Magister.Api.EventArgs;
using DravaRel.Utils;
using Magister.Api.Extension;

namespace Magister.Api.Helper
{
    public static class DateTimeHelper
    {
        public static List<DayOfWeek> AllDaysOfWeek
        {
            // Builds a new list on every call, in enum order with Sunday first.
            get { return System.Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().ToList(); }
        }

        /// <summary>
        /// Korte naam van de weekdag adhv zijde en tijd met specifiek cultuur
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public static string GetShortWeekDayName(DateTime date)
        {
            // DefaultThreadCurrentCulture is null unless it was assigned, so it must be set before
            // this runs. The result is the first two letters of the day name.
            return CultureInfo.DefaultThreadCurrentCulture.DateTimeFormat.DayNames[(int)date.DayOfWeek].Substring(0, 2);
        }

        /// <summary>
        /// Start van de lesperiode gebasseerd op een datum
        /// </summary>
        /// <param name="datum">De datum gebruikt voor het berekenen van de lesperiode</param>
        /// <returns>Datum met tijd van de start van de lesperiode</returns>
        public static DateTime GetLesperiodeBegin(DateTime datum)
        {
            // The school year runs from 1 August to 31 July. March of year Y gives 1 August of
            // Y-1.
            if (datum.Month < 8)
                return new DateTime(datum.AddYears(-1).Year, 8, 1);
            return new DateTime(datum.Year, 8, 1);
        }

        /// <summary>
        /// Einde van de lesperiode gebasseerd op een datum
        /// </summary>
        /// <param name="datum">De datum gebruikt voor het berekenen van de lesperiode</param>
        /// <returns>Datum met tijd van het einde van de lesperiode</returns>
        public static DateTime GetLesperiodeEinde(DateTime datum)
        {
            // The end is 31 July 23:59:59. August of year Y gives 31 July of Y+1.
            if (datum.Month < 8)
                return new DateTime(datum.Year, 7, 31, 23, 59, 59);
            return new DateTime(datum.AddYears(1).Year, 7, 31, 23, 59, 59);
        }

        public static Period GetPeriod(DateTime date, TijdEenheid tijdEenheid)
        {
            // An unknown unit gives 0 days, so end falls 1 ms before the start date.
            var days = GetEenheidDays(tijdEenheid);

            var start = GetStartDate(date, tijdEenheid);
            var end = start.Date.AddDays(days).Date.AddMilliseconds(-1);

            // Both ends sit 1 ms inside midnight. A Dag period for day D runs from D 00:00:00.001
            // to D 23:59:59.999.
            return new Period(start.Date.AddMilliseconds(1), end);
        }

        /// <summary>
        /// Start en eind datum van de maand gebasseerd op een datum
        /// </summary>
        /// <param name="datum">De datum gebruikt voor het berekenen van de maand</param>
        /// <returns>Datum met tijd voor de start en het einde van de maand</returns>
        public static Period GetPeriodeMaand(DateTime date)
        {
            var start = date.FirstDayOfMonth();
            var end = date.LastDayOfMonth();
            // Moving to the next day's midnight and then subtracting 1 ms makes end the month's
            // last millisecond.
            end = end.AddDays(1);
            return new Period(start, end.AddMilliseconds(-1));
        }

        /// <summary>
        /// Start en eind datum van de lesperiode gebasseerd op een datum
        /// </summary>
        /// <param name="datum">De datum gebruikt voor het berekenen van de lesperiode</param>
        /// <returns>Datum met tijd voor de start en het einde van de lesperiode</returns>
        public static Period GetPeriodeJaar(DateTime date)
        {
            return new Period(GetLesperiodeBegin(date), GetLesperiodeEinde(date));
        }

        public static DateTime StartOfWeek(DateTime date, DayOfWeek startOfWeek)
        {
            int diff = (int)date.DayOfWeek - (int)startOfWeek;
            if (diff < 0)
            {
                diff += 7;
            }

            // Same arithmetic as DateTimeExtensions.StartOfWeek. The time of day is kept.
            return date.AddDays(-1 * diff);
        }

        public static Period GetPeriodThreeWeeks(DateTime date)
        {
            var aantalDagen = 7;

            // Covers the previous, current and next week. It runs from the Monday a week back at
            // 00:00:00.001 to next week's Sunday at 23:59:59.999.
            var start = StartOfWeek(date, DayOfWeek.Monday).Date.AddDays(aantalDagen * -1).Date.AddMilliseconds(1);
            var eind = StartOfWeek(date, DayOfWeek.Monday).Date.AddDays(aantalDagen).Date.AddDays(7).Date.AddMilliseconds(-1);

            return new Period(start, eind);
        }

        public static Period GetPeriodForWeek(DateTime date)
        {
            var aantalDagen = 7;

            // Runs from Monday 00:00:00.001 to Sunday 23:59:59.999 of the week containing date.
            var start = StartOfWeek(date, DayOfWeek.Monday).Date.AddMilliseconds(1);
            var eind = StartOfWeek(date, DayOfWeek.Monday).Date.AddDays(aantalDagen).Date.AddMilliseconds(-1);

            return new Period(start, eind);
        }

        public static Period GetPeriodForNrOfWeeks(DateTime date, int aantal)
        {
            var aantalDagen = 7 * aantal;

            var start = StartOfWeek(date, DayOfWeek.Monday).Date.AddMilliseconds(1);
            // The end is the current week's Sunday plus 7 × aantal days at 23:59:59.999. For
            // example, aantal 1 runs from this Monday through next week's Sunday.
            var eind = date.EndOfWeek(DayOfWeek.Sunday).Date.AddDays(aantalDagen).AddMilliseconds(-1).AddDays(1);

            return new Period(start, eind);
        }

        public static int GetWeekOfYear(this DateTime date)
        {
            var info = DateTimeFormatInfo.CurrentInfo;
            // Uses the current culture's week rule and first weekday, so numbers can differ
            // between cultures.
            return info.Calendar.GetWeekOfYear(date, info.CalendarWeekRule, info.FirstDayOfWeek);
        }

        public static TimeSpan MinTimeSpan(TimeSpan time1, TimeSpan time2)
        {
            return time1 < time2 ? time1 : time2;
        }

        public static TimeSpan MaxTimeSpan(this TimeSpan time1, TimeSpan time2)
        {
            return time1 > time2 ? time1 : time2;
        }

        private static int GetEenheidDays(TijdEenheid tijdEenheid)
        {
            switch (tijdEenheid)
            {
                case TijdEenheid.Dag:
                    {
                        return 1;
                    }
                case TijdEenheid.Week:
                    {
                        return 7;
                    }
                default:
                    {
                        return 0;
                    }
            }
        }

        private static DateTime GetStartDate(DateTime date, TijdEenheid tijdEenheid)
        {
            switch (tijdEenheid)
            {
                case TijdEenheid.Dag:
                    {
                        return date;
                    }
                case TijdEenheid.Week:
                    {
                        return StartOfWeek(date, DayOfWeek.Monday);
                    }
                default:
                    {
                        return date;
                    }
            }
        }
    }
}
