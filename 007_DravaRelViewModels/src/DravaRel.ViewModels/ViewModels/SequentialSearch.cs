/*
 * Pages through two search sources one after the other under one search text, collecting T1 and T2
 * results that enumerate together as T, first source first. Each instance is a fixed snapshot:
 * PerformSearch fetches at most one page from each source and emits a new instance with the grown
 * lists and totals, or with the lists gathered so far and the caught Exception. The second source
 * is queried only once the first has delivered all it reported.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DravaRel.ViewModels.ViewModels
{
    public class SequentialSearch<T, T1, T2> : IEnumerable<T> where T1 : T where T2 : T
    {
        private readonly string searchText;
        private readonly IReadOnlyList<T1> eersteResultaten;
        private readonly IReadOnlyList<T2> tweedeResultaten;
        /// <summary>
        /// A null total means that source has not answered yet; IsNewSearch checks the first one.
        /// </summary>
        private readonly int? eersteTotaal;
        private readonly int? tweedeTotaal;

        public SequentialSearch(string searchText)
            : this(searchText, new T1[0], null, new T2[0], null, null)
        {
        }

        private SequentialSearch(string searchText, IReadOnlyList<T1> eersteResultaten, int? eersteTotaal,
            IReadOnlyList<T2> tweedeResultaten, int? tweedeTotaal, Exception exception)
        {
            this.searchText = searchText;
            this.eersteResultaten = eersteResultaten;
            this.eersteTotaal = eersteTotaal;
            this.tweedeResultaten = tweedeResultaten;
            this.tweedeTotaal = tweedeTotaal;
            Exception = exception;
        }

        public Exception Exception { get; }

        public bool IsNewSearch => eersteTotaal == null;

        public bool IsComplete => EersteIsComplete && tweedeTotaal != null && tweedeResultaten.Count >= tweedeTotaal;

        private bool EersteIsComplete => eersteTotaal != null && eersteResultaten.Count >= eersteTotaal;

        public IObservable<SequentialSearch<T, T1, T2>> PerformSearch(
            Func<(string searchText, int skip), Task<(int totaal, IList<T1> items)>> eersteZoekactie,
            Func<(string searchText, int skip), Task<(int totaal, IList<T2> items)>> tweedeZoekactie) =>
            Observable.FromAsync(async () =>
            {
                var eerste = eersteResultaten;
                var eersteAantal = eersteTotaal;
                var tweede = tweedeResultaten;
                var tweedeAantal = tweedeTotaal;

                try
                {
                    if (!EersteIsComplete)
                    {
                        var (totaal, items) = await eersteZoekactie((searchText, eerste.Count));
                        eerste = eerste.Concat(items ?? new T1[0]).ToList();
                        // An empty page fixes the total at the count gathered, so a source
                        // reporting 30 that stops at 20 still counts as complete.
                        eersteAantal = items?.Count > 0 ? totaal : eerste.Count;
                    }

                    // Example: with 20 of 25 gathered, a page of 5 completes the first source, and
                    // since the second total is still null the second source is queried in the
                    // same call.
                    if (eerste.Count >= eersteAantal && !IsComplete && (EersteIsComplete || tweedeAantal == null))
                    {
                        var (totaal, items) = await tweedeZoekactie((searchText, tweede.Count));
                        tweede = tweede.Concat(items ?? new T2[0]).ToList();
                        tweedeAantal = items?.Count > 0 ? totaal : tweede.Count;
                    }

                    return new SequentialSearch<T, T1, T2>(searchText, eerste, eersteAantal, tweede, tweedeAantal, null);
                }
                catch (Exception ex)
                {
                    return new SequentialSearch<T, T1, T2>(searchText, eerste, eersteAantal, tweede, tweedeAantal, ex);
                }
            });

        public IEnumerator<T> GetEnumerator() =>
            eersteResultaten.Cast<T>().Concat(tweedeResultaten.Cast<T>()).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
