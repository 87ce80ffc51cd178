/*
 * Base for repositories that read data through an object cache, turning a key and a fetch function
 * into an observable result. Task-returning fetchers are wrapped as observables, and string keys
 * become Endpoint objects that carry a refresh interval. When the device is offline, the requested
 * get type is replaced with a cached-or-fetch read. Static helpers build predicates that judge
 * whether a cached timestamp is stale.
 */
using System;
using System.Reactive.Threading.Tasks;
using DravaRel.Models.Extensions;
using DravaRel.Utils.Services;

namespace DravaRel.Models.Repos
{
    public class BaseRepo
    {
        /// <summary>
        /// Values are minutes. Normal and TenMinutes share the value 10, and VerySlow is 10080
        /// minutes, one week.
        /// </summary>
        public enum DataRefresh
        {
            VerySlow = 60 * 24 * 7,
            Slow = 60 * 24,
            Normal = 10,
            TenMinutes = 10,
            Fast = 1,
            Instant = 0
        }

        public BaseRepo(IConnectivity connectivity, IObjectCache objectCache)
        {
            Connectivity = connectivity ?? throw new ArgumentNullException(nameof(connectivity));
            ObjectCache = objectCache ?? throw new ArgumentNullException(nameof(objectCache));
        }

        protected IConnectivity Connectivity { get; }
        protected IObjectCache ObjectCache { get; }

        public static Endpoint<T> EndPoint<T>(string uri, Func<string, System.Threading.Tasks.Task<T>> fetch,
            DataRefresh dataRefresh = DataRefresh.Normal)
        {
            return new Endpoint<T>(uri, u => fetch(u).ToObservable(), dataRefresh);
        }

        public static Endpoint<T> EndPoint<T>(string uri, Func<string, IObservable<T>> fetch, DataRefresh dataRefresh = DataRefresh.Normal)
        {
            return new Endpoint<T>(uri, fetch, dataRefresh);
        }

        internal static Func<DateTimeOffset, bool> CreateFetchPredicate(DataRefresh dataRefresh, bool forceRefresh)
        {
            return offset =>
            {
                // For example, with Normal an entry cached 11 minutes ago exceeds 10 minutes, so
                // it is fetched. Instant (0) fetches once any time has passed.
                var invalidDuration = TimeSpan.FromMinutes((int) dataRefresh);
                var cacheDuration = AppDateTimeOffset.Now - offset;

                var fetch = forceRefresh || cacheDuration.CompareTo(invalidDuration) > 0;
                return fetch;
            };
        }

        internal static Func<DateTimeOffset, bool> OncePerDay(bool forceRefresh)
        {
            // Compares calendar dates only, so an entry cached late yesterday is refetched just
            // after midnight.
            return offset => forceRefresh || offset.Date < AppDateTimeOffset.Now.Date;
        }

        #region string key

        protected internal IObservable<T> Get<T>(string key, Func<string, System.Threading.Tasks.Task<T>> fetchFunc,
            RepoGetType getType, DataRefresh dataRefresh = DataRefresh.Normal)
        {
            return Get(key, u => fetchFunc(u).ToObservable(), getType, dataRefresh);
        }

        protected internal IObservable<T> Get<T>(string key, Func<string, IObservable<T>> fetchFunc, RepoGetType getType,
            DataRefresh dataRefresh = DataRefresh.Normal)
        {
            return Get(EndPoint(key, fetchFunc, dataRefresh), getType);
        }

        #endregion

        #region object key

        protected internal IObservable<T> Get<T>(Endpoint<T> endpoint, RepoGetType getType)
        {
            // This substitution comes before ForceFetch is read, so the force flag follows the
            // effective get type rather than the requested one.
            getType = Connectivity.IsConnected ? getType : RepoGetType.CachedOrFetch;
            var fetchLatest = endpoint.FetchLatest(getType.ForceFetch());
            return ObjectCache.Get(fetchLatest, getType);
        }
		#endregion
	}
}
