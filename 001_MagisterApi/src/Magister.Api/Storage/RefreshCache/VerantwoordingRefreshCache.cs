/*
 * Records, per calendar month, when verantwoording data was last fetched, with each month keyed by
 * month and year. NeedsRefresh reports whether any month touched by a period is older than a
 * timeout in minutes, and UpdateLastSynchronizedForPeriod stamps each of those months with now,
 * adding entries for months not yet in the list. A month with no entry counts as never fetched.
 */
using Magister.Api.EventArgs;
using DravaRel.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
namespace Magister.Api.Storage.RefreshCache
{
    public class VerantwoordingRefreshCache
    {
        private List<VerantwoordingRefreshCacheItem> items;

        public VerantwoordingRefreshCache()
        {
            items = new List<VerantwoordingRefreshCacheItem>();
        }

        public List<VerantwoordingRefreshCacheItem> Items
        {
            get { return items; }
            set { items = value; }
        }

        public bool NeedsRefresh(int refreshTimeout, Period period)
        {
            bool needsRefresh = false;

            // Starts at the first day of Begin's month, so a period that begins mid-month still
            // checks that month. Example: Begin 15 March and End 2 May check March, April and May,
            // because 1 May is before End, and the loop stops at the first stale month.
            for (DateTime d = new DateTime(period.Begin.Year, period.Begin.Month, 1); d < period.End && !needsRefresh; d = d.AddMonths(1))
            {
                needsRefresh |= GetLastSynchronizedDate(d.Month, d.Year).AddMinutes(refreshTimeout) <= DateTime.Now;
            }

            return needsRefresh;
        }

        public void UpdateLastSynchronizedForPeriod(Period period)
        {
            // Walks the same month starts as NeedsRefresh, so every month that NeedsRefresh checks
            // gets a stamp here.
            DateTime d = new DateTime(period.Begin.Year, period.Begin.Month, 1);
            while (d < period.End)
            {
                int itemIndex = items?.FindIndex(x => x.Maand == d.Month && x.Jaar == d.Year) ?? -1;
                if (itemIndex >= 0)
                {
                    items[itemIndex].LastFetched = DateTime.Now;
                }
                else
                {
                    items.Add(new VerantwoordingRefreshCacheItem
                    {
                        Maand = d.Month,
                        Jaar = d.Year,
                        LastFetched = DateTime.Now
                    });
                }
                d = d.AddMonths(1);
            }
        }

        private DateTime GetLastSynchronizedDate(int Maand, int Jaar)
        {
            var item = items?.FirstOrDefault(v => v.Maand == Maand && v.Jaar == Jaar);

            if (item != null)
            {
                return item.LastFetched;
            }
            // DateTime.MinValue makes any month without an entry look stale.
            return DateTime.MinValue;
        }
    }

    public class VerantwoordingRefreshCacheItem : IRefreshCacheItem
    {
        public int Maand { get; set; }

        public int Jaar { get; set; }

        public DateTime LastFetched { get; set; }
    }
}
