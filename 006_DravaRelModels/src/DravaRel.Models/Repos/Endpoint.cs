using System;
using System.Reactive.Linq;

namespace DravaRel.Models.Repos
{
    /// <summary>
    /// Pairs a uri with the function that fetches it and a refresh rate that sets how long cached
    /// data counts as current.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Endpoint {Uri} ({DataRefresh})")]
    public class Endpoint<T>
    {
        /// <summary>
        /// fetch may be null, but OnFetch calls Fetch and so needs it set.
        /// </summary>
        public Endpoint(string uri, Func<string, IObservable<T>> fetch = null, BaseRepo.DataRefresh dataRefresh = BaseRepo.DataRefresh.Normal)
        {
            Uri = uri;
            Fetch = fetch;
            DataRefresh = dataRefresh;
        }

        /// <summary>
        /// Copies all three values, so derived endpoints keep the same uri, fetch function and
        /// refresh rate.
        /// </summary>
        public Endpoint(Endpoint<T> endpoint)
        {
            Uri = endpoint.Uri;
            Fetch = endpoint.Fetch;
            DataRefresh = endpoint.DataRefresh;
        }

        public string Uri { get; }
        public Func<string, IObservable<T>> Fetch { get; }
        public BaseRepo.DataRefresh DataRefresh { get; }

        /// <summary>
        /// The datetime after which an item will be explicitely fetched, to keep it up-to-date and synced with the server
        /// </summary>
        public DateTimeOffset AbsoluteExpiration => DateTime.Now.AddDays(ToAbsoluteExpirationTotalDays(DataRefresh));

        /// <summary>
        /// Returns an endpoint with a predicate that has to evaluate to true for the item to get fetched.
        /// It's true if the cache expiration has passed or when a force refresh was requested
        /// </summary>
        public FetchLatestEndpoint<T> FetchLatest(bool forceRefresh) =>
            new FetchLatestEndpoint<T>(this, forceRefresh);

        /// <summary>
        /// Returns an endpoint with a custom fetch predicate
        /// </summary>
        public FetchLatestEndpoint<T> FetchLatest(Func<DateTimeOffset, bool> fetchPredicate) =>
            new FetchLatestEndpoint<T>(this, fetchPredicate);

        /// <summary>
        /// Returns an endpoint that runs an action when fetching the item
        /// </summary>
        public Endpoint<T> OnFetch(Func<T, IObservable<System.Reactive.Unit>> action) =>
            new Endpoint<T>(
                Uri,
                uri => Fetch(uri).SelectMany(fetchedItem => action(fetchedItem).Select(_ => fetchedItem)),
                DataRefresh);

        /// <summary>
        /// Example: Normal gives 5, so AbsoluteExpiration is now plus 5 days. Instant gives 0 and
        /// expires at once. Unknown values fall back to 5.
        /// </summary>
        private static int ToAbsoluteExpirationTotalDays(BaseRepo.DataRefresh dataRefresh)
        {
            switch (dataRefresh)
            {
                case BaseRepo.DataRefresh.VerySlow: return 20;
                case BaseRepo.DataRefresh.Slow: return 10;
                case BaseRepo.DataRefresh.Normal: return 5;
                case BaseRepo.DataRefresh.Fast: return 1;
                case BaseRepo.DataRefresh.Instant: return 0;
                default: return 5;
            }
        }
    }

    /// <summary>
    /// Adds the predicate that decides, from the cache expiration, whether the fetch function is
    /// called.
    /// </summary>
    public class FetchLatestEndpoint<T> : Endpoint<T>
    {
        public FetchLatestEndpoint(Endpoint<T> endpoint, bool forceRefresh) : base(endpoint)
        {
            Predicate = BaseRepo.CreateFetchPredicate(endpoint.DataRefresh, forceRefresh);
        }

        /// <summary>
        /// Replaces the DataRefresh-based predicate. DataRefresh is still copied but no longer
        /// decides the fetch.
        /// </summary>
        public FetchLatestEndpoint(Endpoint<T> endpoint, Func<DateTimeOffset, bool> customPredicate) : base(endpoint)
        {
            Predicate = customPredicate;
        }

        /// <summary>
        /// If true, the fetchhandler will be called.
        /// It's true if the cache expiration has passed or when a force refresh was requested
        /// </summary>
        public Func<DateTimeOffset, bool> Predicate { get; }
    }
}
