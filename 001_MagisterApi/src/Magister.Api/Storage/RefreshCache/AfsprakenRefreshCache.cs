/*
 * Records, per calendar day, when appointment data was last fetched, with each day keyed by its
 * day of year and week of year. NeedsRefresh compares those stamps with a timeout in minutes, and
 * UpdateLastSynchronizedForPeriod sets every day of a fetched period to now, adding entries for
 * days not yet in the list. A day with no entry counts as never fetched, so it always needs a
 * refresh.
 */
using Magister.Api.EventArgs;
using DravaRel.Utils;
using Magister.Api.Helper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Magister.Api.Storage.RefreshCache
{
    public class AfsprakenRefreshCache
    {
        private List<AfsprakenRefreshCacheItem> items;

        public AfsprakenRefreshCache()
        {
            items = new List<AfsprakenRefreshCacheItem>();
        }

        public List<AfsprakenRefreshCacheItem> Items
        {
            get { return items; }
            set {  items = value; }
        }

        /// <summary>
        /// Steps a day at a time from Begin up to but not including End and stops at the first
        /// stale day, where stale means last fetch plus refreshTimeout minutes is at or before now.
        /// Example: with a timeout of 30, Monday fetched 10 minutes ago and Tuesday never fetched,
        /// Tuesday's MinValue stamp makes the result true.
        /// </summary>
        public bool NeedsRefresh(int refreshTimeout, Period period)
        {
            bool needsRefresh = false;

            for (DateTime d = period.Begin; d < period.End && !needsRefresh; d = d.AddDays(1.0))
            {
                needsRefresh |= GetLastSynchronizedDate(d.DayOfYear, d.GetWeekOfYear()).AddMinutes(refreshTimeout) <= DateTime.Now;
            }

            return needsRefresh;
        }

        public void UpdateLastSynchronizedForPeriod(Period period)
        {
            DateTime d = period.Begin;
            while (d < period.End)
            {
                // Uses the same day-and-week key as GetLastSynchronizedDate, so that a later
                // NeedsRefresh call finds this stamp.
                int itemIndex = items?.FindIndex(x => x.Dag == d.DayOfYear && x.Week == d.GetWeekOfYear()) ?? -1;
                if (itemIndex >= 0)
                {
                    items[itemIndex].LastFetched = DateTime.Now;
                }
                else
                {
                    items.Add(new AfsprakenRefreshCacheItem
                    {
                        Dag = d.DayOfYear,
                        Week = d.GetWeekOfYear(),
                        LastFetched = DateTime.Now
                    });
                }
                d = d.AddDays(1);
            }
        }

        private DateTime GetLastSynchronizedDate(int Dag, int Week)
        {
            var item = items?.FirstOrDefault(v => v.Dag == Dag && v.Week == Week);
            if (item != null)
            {
                return item.LastFetched;
            }
            // DateTime.MinValue makes any day without an entry look stale.
            return DateTime.MinValue;
        }
    }

    public class AfsprakenRefreshCacheItem : IRefreshCacheItem
    {
        public int Dag { get; set; }

        public int Week { get; set; }

        public DateTime LastFetched { get; set; }
    }
}
