/*
 * A begin/end time span with day-level queries, checked against the replaceable AppDateTime clock.
 * Factories build today, a Monday-to-Sunday week and a run of business days. Day checks treat End
 * as exclusive through LastMoment.
 */
using System;
using DravaRel.Utils.Services;

namespace DravaRel.Utils
{
    public class Period
    {
        public DateTime Begin { get; set; }
        public DateTime End { get; set; }


        public Period(DateTime begin, DateTime end)
        {
            Begin = begin;
            // The constructor never lets End precede Begin: a reversed pair collapses to a
            // zero-length period at begin. Example: begin 10:00 and end 09:00 give End 10:00.
            End = begin.Ticks > end.Ticks ? begin : end;
        }

        public bool IsMultiDay => LastMoment.Date != Begin.Date;

        public bool IsWholeDay => End > Begin && Begin == Begin.Date && (End == End.Date || End == End.EndOfDay());

        /// <summary>
        /// One tick before End, so a span ending exactly at midnight does not count the next day.
        /// Example: Monday 00:00 to Tuesday 00:00 has LastMoment Monday 23:59:59.9999999, so
        /// IsMultiDay is false.
        /// </summary>
        private DateTime LastMoment => End > Begin ? End.AddTicks(-1) : End;

        public bool IsInThePast => End < AppDateTime.Now;

        public bool IsNowOrInThePast => Begin <= AppDateTime.Now;

        public bool IsNow
        {
            get
            {
                var now = AppDateTime.Now;
                return Begin <= now && now < End;
            }
        }

        public bool IsOnDay(DateTime date)
        {
            return Begin.Date <= date.Date && date.Date <= LastMoment.Date;
        }

        public bool OverlapsWith(Period other)
        {
            if (other == null)
            {
                return false;
            }
            // Both ends are inclusive, so periods that only touch count as overlapping.
            return Begin <= other.End && other.Begin <= End;
        }

        public static Period TodayWholeDay()
        {
            var today = AppDateTime.Today;
            return new Period(today, today.EndOfDay());
        }

        public static Period CreateWeekStartingMonday(DateTime date)
        {
            // Shifts back to Monday: Sunday (0) moves 6 days back, Wednesday (3) moves 2, and
            // Monday moves 0.
            var monday = date.Date.AddDays(-(((int)date.DayOfWeek + 6) % 7));
            return new Period(monday, monday.AddDays(6).EndOfDay());
        }

        public static Period CreatePeriodInBusinessDays(DateTime start, int businessDays)
        {
            var begin = start.Date.CurrentOrNextBusinessDay();
            var end = begin;
            // A count of 1 or less leaves a single business day.
            for (var i = 1; i < businessDays; i++)
            {
                end = end.AddDays(1).CurrentOrNextBusinessDay();
            }
            return new Period(begin, end.EndOfDay());
        }

        public override string ToString() => $"{Begin:O} - {End:O}";
    }
}
