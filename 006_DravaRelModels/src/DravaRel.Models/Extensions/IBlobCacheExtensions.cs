/*
 * Layers cached reads, network fetches and list edits on IObjectCache. Endpoint Uris are read at
 * subscription time; IfObjectIsExpired checks the stored creation time, and Fetch pulls through
 * endpoint.Fetch and writes the result back via InvalidateAndInsert. Get picks one of the read
 * policies built from these by RepoGetType, and the list builders return edit functions for
 * EditItem in RepoExtensions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DravaRel.Utils;
using DravaRel.Models.Entities;
using DravaRel.Models.Repos;
using System.Reactive.Linq;
using System.Reactive;
using System.Reactive.Subjects;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Utils.Services;
using ReactiveUI;

namespace DravaRel.Models.Extensions
{
    public static class IBlobCacheExtensions
    {
        ///<summary>Invalidates all the items in the cache, flushes the changes to disk and vacuums the database.</summary>
        public static IObservable<Unit> InvalidateVacuumFlush(this IObjectCache cache)
        {
            // SelectMany chains the steps, so vacuuming waits for the invalidation to emit and
            // flushing waits for the vacuum to emit.
            return cache.InvalidateAll()
                .SelectMany(_ => cache.Vacuum())
                .SelectMany(_ => cache.Flush());
        }

        /// <summary>
        /// Returns an edit function that mutates and returns the same list instance; for example, a
        /// list of 3 items becomes 4 items with TotalCount 4.
        /// </summary>
        public static Func<ZenApiList<T>, ZenApiList<T>> AddToZenApiList<T>(this T t)
            where T : EntityBase
        {
            return (cacheList) =>
            {
                cacheList.Items.Add(t);
                cacheList.TotalCount = cacheList.Items.Count;

                return cacheList;
            };
        }

        public static Func<ZenApiList<T>, ZenApiList<T>> RemoveFromZenApiList<T>(this T t)
            where T : EntityBase
        {
            return (cachelist) =>
            {
                // If t is not found the items stay unchanged, but TotalCount is still reset to
                // Items.Count.
                cachelist.Items.Remove(t);
                cachelist.TotalCount = cachelist.Items.Count;

                return cachelist;
            };
        }

        public static IObservable<ZenApiList<T>> CatchAndInsertEmptyList<T, TEx>
            (this IObservable<ZenApiList<T>> source, IObjectCache cache, string uri, DateTimeOffset? absoluteExpiration = null)
            where TEx : Exception
        {
            return source.CatchAndInsertDefaultValue<ZenApiList<T>, TEx>(cache, uri, new ZenApiList<T>(), absoluteExpiration);
        }

        public static IObservable<T> CatchAndInsertDefaultValue<T, TEx>
            (this IObservable<T> source, IObjectCache cache, string uri, T defaultT = default, DateTimeOffset? absoluteExpiration = null)
            where TEx : Exception
        {
            // Only TEx is caught and other errors pass through; the default is stored under uri
            // and emitted after the insert emits, so later reads find it instead of a missing key.
            return source.Catch<T, TEx>(_ => cache.InsertObject(uri, defaultT, absoluteExpiration).Select(u => defaultT));
        }

        ///<summary>Checks if an object is expired.</summary>
        /// <returns>A value if the object has expired. Completes empty otherwise.</returns>
        public static IObservable<Unit> IfObjectIsExpired<TKey>
            (this IObjectCache cache, FetchLatestEndpoint<TKey> expirationInfo)
        {
            // Deferred so Uri is read at subscription; a null Uri completes empty, and otherwise
            // one Unit is emitted when no creation time is stored or Predicate accepts the stored
            // time.
            return Observable.Defer(() =>
            {
                // Determine if the object needs to be refreshed
                if (expirationInfo.Uri is null)
                    return Observable.Empty<Unit>();

                return cache.GetObjectCreatedAt<TKey>(expirationInfo.Uri)
                    .Where(createdAt => createdAt is null || expirationInfo.Predicate(createdAt.Value))
                    .ToUnit();
            });
        }

        public static IObservable<T> InvalidateAndInsert<T>
            (this IObservable<T> source, IObjectCache cache, string key, DateTimeOffset? absoluteExpiration = null)
        {
            // Each value is invalidated, then inserted, and re-emitted only after the insert
            // emits, so downstream sees values that are already cached.
            return source
                .SelectMany(t => cache.InvalidateObject<T>(key).Select(_ => t))
                .SelectMany(t => cache.InsertObject(key, t, absoluteExpiration).Select(_ => t));
        }

        /// <summary>
        /// Safely gets the existing object or nothing. (no default object)
        /// </summary>
        /// <remarks>This basically prevents the cache from returning any null or defaults when database is corrupted.</remarks>
        public static IObservable<T> GetObjectSafe<T>
            (this IObjectCache cache, Endpoint<T> endpoint)
        {
            // With no else branch, If completes empty for a null or whitespace Uri; Catch swallows
            // read errors, including a missing key, so callers get zero or one value and no error.
            return Observable.If(
                () => !string.IsNullOrWhiteSpace(endpoint.Uri),
                Observable.Defer(() => cache.GetObject<T>(endpoint.Uri))
                ).Catch(Observable.Empty<T>()); // Ignore errors, will fetch later
        }

        public static IObservable<T> GetObject<T>
            (this IObjectCache cache, Endpoint<T> endpoint)
        {
            // Unlike GetObjectSafe, a missing key or read error reaches the subscriber.
            return Observable.If(
                () => !string.IsNullOrWhiteSpace(endpoint.Uri),
                Observable.Defer(() => cache.GetObject<T>(endpoint.Uri))
                );
        }

        public static IObservable<Unit> InsertObject<T>
            (this IObjectCache cache, Endpoint<T> endpoint, T item)
        {
            return Observable.Defer(() =>
            {
                return cache.InsertObject(endpoint.Uri, item, endpoint.AbsoluteExpiration);
            });
        }

        /// <summary>
        /// Returns the newest version of an object (Fetch)
        /// </summary>
        public static IObservable<T> FetchLatest<T>
            (this IObjectCache cache, FetchLatestEndpoint<T> endpoint)
        {
            // An unexpired entry makes this complete empty without fetching.
            return IfObjectIsExpired(cache, endpoint)
                .SelectMany(_ => Fetch(cache, endpoint));
        }

        /// <summary>
        /// Gets the object and returns the newest version afterwards
        /// </summary>
        public static IObservable<T> GetAndFetchLatest<T>
            (this IObjectCache cache, FetchLatestEndpoint<T> endpoint)
        {
            // Emits the cached value if any, then the fetched one if expired; ReplaySubject with
            // RefCount shares one run among concurrent subscribers and replays earlier values to
            // late ones.
            return cache.GetObjectSafe(endpoint)
                .Concat(cache.FetchLatest(endpoint))
                .Multicast(new ReplaySubject<T>())
                .RefCount();
        }

        /// <summary>
        /// If the object doesn't exist, then get a fresh version
        /// </summary>
        public static IObservable<T> GetOrFetchLatest<T>
            (this IObjectCache cache, FetchLatestEndpoint<T> endpoint)
        {
            // DefaultIfEmpty turns the empty not-expired result into false, so expired entries are
            // fetched and others are read from cache; AsyncSubject emits only the last value, on
            // completion.
            return cache.IfObjectIsExpired(endpoint)
                .Select(_ => true)
                .DefaultIfEmpty(false)
                .SelectMany(isExpired => isExpired 
                    ? cache.Fetch(endpoint)
                    : cache.GetObjectSafe(endpoint)
                )
                .Multicast(new AsyncSubject<T>())
                .RefCount();
        }

        public static IObservable<T> Get<T>
            (this IObjectCache cache, FetchLatestEndpoint<T> endpoint, RepoGetType getType)
        {
            // Defer turns an unknown getType into an error notification at subscription. Force
            // variants map to the same calls as their plain ones here; RepoExtensions.ForceFetch
            // reports the flag.
            return Observable.Defer(() =>
            {
                switch (getType)
                {
                    case RepoGetType.Cache: return cache.GetObjectSafe(endpoint);
                    case RepoGetType.Fetch: case RepoGetType.ForceFetch: return cache.FetchLatest(endpoint);
                    case RepoGetType.GetOrFetch: return cache.GetOrFetchLatest(endpoint);
                    case RepoGetType.GetAndFetch: case RepoGetType.GetAndForceFetch: return cache.GetAndFetchLatest(endpoint);
                    default: throw new ArgumentOutOfRangeException(nameof(getType));
                }
            });
        }

        /// <summary>
        /// Fetches the object without using the cache and updates the cache.
        /// </summary>
        public static IObservable<T> Fetch<T>
            (this IObjectCache cache, Endpoint<T> endpoint)
        {
            // Skips the cache read: the fetched result is written back under the same Uri with the
            // endpoint's expiration.
            return Observable.Defer(() =>
            {
                return endpoint.Fetch(endpoint.Uri)
                    .InvalidateAndInsert(cache, endpoint.Uri, endpoint.AbsoluteExpiration);
            });
        }

        public static IObservable<T> Get<T>
            (this IObjectCache cache, GetType type, Endpoint<T> endpoint)
        {
            return type == Repos.GetType.Cache
                ? cache.GetObjectSafe(endpoint) // Ignore errors, will fetch later
                : cache.Fetch(endpoint);
        }

        public static IObservable<IList<T>> GetZenApiList<T>(this IObjectCache cache, GetType type, Endpoint<ZenApiList<T>> endpoint)
        {
            return cache.Get(type, endpoint).Select(zen => zen.Items);
        }

        /// <summary>
        /// The caller's function builds the observable for each GetType, while fetchEndpoint is
        /// used only for the expiry check.
        /// </summary>
        public static IObservable<T> GetAndFetchLatest<T, TKey>(this IObjectCache cache, IConnectivity connectivity,
            FetchLatestEndpoint<TKey> fetchEndpoint, Func<GetType, IObservable<T>> getAndFetchFunc)
        {
            var getCache = getAndFetchFunc(Repos.GetType.Cache);
            var fetchErrorSkip = cache.IfObjectIsExpired(fetchEndpoint);
            // Connectivity and expiry are checked only when Concat subscribes here, after the
            // cached read completes; offline or unexpired means no fetch.
            var fetch = Observable.If(() =>
                    connectivity.IsConnected, fetchErrorSkip.SelectMany(_ => getAndFetchFunc(Repos.GetType.Fetch)));

            // Subscription work runs on the task pool, and MulticastReplay shares one run among
            // all subscribers.
            return getCache.Concat(fetch).SubscribeOn(RxApp.TaskpoolScheduler).MulticastReplay();
        }
    }
}
