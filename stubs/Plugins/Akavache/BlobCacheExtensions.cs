// Stand-in for Akavache (not served): the fetch-and-cache helpers over IBlobCache. GetAndFetchLatest yields the
// cached object (if any) and then, when there is none or fetchPredicate(createdAt) says so, the fetched object,
// which is stored; GetOrFetchObject fetches and stores only on a cache miss.
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Akavache
{
    public static class BlobCacheExtensions
    {
        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache cache, string key, Func<IObservable<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null) =>
            Observable.Defer(() => cache.GetObject<T>(key))
                .Catch<T, KeyNotFoundException>(_ => FetchAndStore(cache, key, fetchFunc, absoluteExpiration));

        public static IObservable<T> GetOrFetchObject<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc, DateTimeOffset? absoluteExpiration = null) =>
            cache.GetOrFetchObject(key, () => Observable.FromAsync(fetchFunc), absoluteExpiration);

        public static IObservable<T> GetOrCreateObject<T>(this IBlobCache cache, string key, Func<T> createFunc, DateTimeOffset? absoluteExpiration = null) =>
            cache.GetOrFetchObject(key, () => Observable.Return(createFunc()), absoluteExpiration);

        /// <summary>
        /// Each subscription here reads and fetches again, unlike Akavache, which shares one
        /// replayed result among concurrent subscribers.
        /// </summary>
        public static IObservable<T> GetAndFetchLatest<T>(this IBlobCache cache, string key, Func<IObservable<T>> fetchFunc,
            Func<DateTimeOffset, bool> fetchPredicate = null, DateTimeOffset? absoluteExpiration = null, bool shouldInvalidateOnError = false) =>
            Observable.Defer(() => cache.GetObjectCreatedAt<T>(key).SelectMany(createdAt =>
            {
                var fetch = FetchAndStore(cache, key, fetchFunc, absoluteExpiration);
                if (shouldInvalidateOnError)
                    fetch = fetch.Catch<T, Exception>(e => cache.InvalidateObject<T>(key).SelectMany(_ => Observable.Throw<T>(e)));
                if (createdAt == null)
                    return fetch;
                var cached = cache.GetObject<T>(key);
                return fetchPredicate == null || fetchPredicate(createdAt.Value) ? cached.Concat(fetch) : cached;
            }));

        public static IObservable<T> GetAndFetchLatest<T>(this IBlobCache cache, string key, Func<Task<T>> fetchFunc,
            Func<DateTimeOffset, bool> fetchPredicate = null, DateTimeOffset? absoluteExpiration = null, bool shouldInvalidateOnError = false) =>
            cache.GetAndFetchLatest(key, () => Observable.FromAsync(fetchFunc), fetchPredicate, absoluteExpiration, shouldInvalidateOnError);

        private static IObservable<T> FetchAndStore<T>(IBlobCache cache, string key, Func<IObservable<T>> fetchFunc, DateTimeOffset? absoluteExpiration) =>
            Observable.Defer(fetchFunc).SelectMany(value => cache.InsertObject(key, value, absoluteExpiration).Select(_ => value));
    }
}
