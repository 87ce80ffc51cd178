/*
 * Stores objects as UTF-8 JSON in an Akavache blob cache. Keys are built from an optional prefix,
 * the object's type name and the caller's key, so one key can hold a separate value per type.
 * Every operation is wrapped in Observable.Defer, so the cache is not touched until the observable
 * is subscribed. JSON settings come from the Splat locator when one is registered, otherwise the
 * defaults are used. SecureObjectCache creates and deletes such caches in Akavache's secure store,
 * with one prefix per cache id, so several caches share that store without mixing keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text;
using Akavache;
using Newtonsoft.Json;
using Splat;

namespace DravaRel.Utils.Services
{
    public class ObjectCache : IObjectCache
    {
        private const string TypeSeparator = "___";
        private readonly string keyPrefix;

        public ObjectCache(IBlobCache blobCache, string keyPrefix = null)
        {
            BlobCache = blobCache ?? throw new ArgumentNullException(nameof(blobCache));
            this.keyPrefix = keyPrefix ?? string.Empty;
        }

        public IBlobCache BlobCache { get; }

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            return Observable.Defer(() =>
                BlobCache.Insert(TypedKey<T>(key), Serialize(value), absoluteExpiration));
        }

        public IObservable<T> GetObject<T>(string key)
        {
            return Observable.Defer(() => BlobCache.Get(TypedKey<T>(key)))
                .Select(Deserialize<T>);
        }

        public IObservable<IEnumerable<T>> GetAllObjects<T>()
        {
            var typePrefix = keyPrefix + typeof(T).FullName + TypeSeparator;

            return Observable.Defer(() => BlobCache.GetAllKeys())
                .SelectMany(keys => keys.Where(k => k.StartsWith(typePrefix, StringComparison.Ordinal)).ToList())
                .SelectMany(k => BlobCache.Get(k).Select(Deserialize<T>).Catch<T, KeyNotFoundException>(_ => Observable.Empty<T>()))
                .ToList()
                .Select(list => (IEnumerable<T>)list);
        }

        public IObservable<DateTimeOffset?> GetObjectCreatedAt<T>(string key)
        {
            return Observable.Defer(() => BlobCache.GetCreatedAt(TypedKey<T>(key)));
        }

        public IObservable<Unit> InvalidateObject<T>(string key)
        {
            return Observable.Defer(() => BlobCache.Invalidate(TypedKey<T>(key)));
        }

        public IObservable<Unit> Invalidate(string key)
        {
            var rawKey = keyPrefix + key;
            var typedSuffix = TypeSeparator + key;

            // Matches the untyped key and every typed key ending in the same name. With prefix
            // "p:" and key "x", both "p:x" and "p:System.String___x" are removed.
            return InvalidateWhere(k => k == rawKey
                                        || (k.StartsWith(keyPrefix, StringComparison.Ordinal) && k.EndsWith(typedSuffix, StringComparison.Ordinal)));
        }

        public IObservable<Unit> InvalidateAll()
        {
            // Without a prefix the whole blob cache is cleared. With one, only keys under that
            // prefix go, and other caches in the same store are left alone.
            return string.IsNullOrEmpty(keyPrefix)
                ? Observable.Defer(() => BlobCache.InvalidateAll())
                : InvalidateWhere(k => k.StartsWith(keyPrefix, StringComparison.Ordinal));
        }

        public IObservable<Unit> Vacuum() => Observable.Defer(() => BlobCache.Vacuum());

        public IObservable<Unit> Flush() => Observable.Defer(() => BlobCache.Flush());

        private IObservable<Unit> InvalidateWhere(Func<string, bool> predicate)
        {
            return Observable.Defer(() => BlobCache.GetAllKeys())
                .SelectMany(keys => keys.Where(predicate).ToList())
                .SelectMany(k => BlobCache.Invalidate(k))
                .DefaultIfEmpty(Unit.Default)
                .LastAsync();
        }

        private string TypedKey<T>(string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }
            // For example, prefix "objectcache:a:", type System.String and key "x" give
            // "objectcache:a:System.String___x".
            return keyPrefix + typeof(T).FullName + TypeSeparator + key;
        }

        private static JsonSerializerSettings Settings
            => Locator.Current.GetService<JsonSerializerSettings>() ?? new JsonSerializerSettings();

        private static byte[] Serialize<T>(T value)
            => Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, typeof(T), Settings));

        private static T Deserialize<T>(byte[] data)
        {
            // Null or empty data gives default(T) instead of a parse error.
            if (data == null || data.Length == 0)
            {
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(data), Settings);
        }
    }

    public class InMemoryObjectCache : ObjectCache
    {
        public InMemoryObjectCache(IBlobCache blobCache) : base(blobCache)
        {
        }
    }

    public static class SecureObjectCache
    {
        private static string Prefix(string cacheId) => "objectcache:" + cacheId + ":";

        public static IObjectCache CreateObjectCache(string cacheId)
        {
            if (string.IsNullOrWhiteSpace(cacheId))
            {
                throw new ArgumentException("Geen cache id opgegeven", nameof(cacheId));
            }
            return new ObjectCache(Akavache.BlobCache.Secure, Prefix(cacheId));
        }

        public static void DeleteObjectCache(string cacheId)
        {
            if (string.IsNullOrWhiteSpace(cacheId))
            {
                return;
            }
            new ObjectCache(Akavache.BlobCache.Secure, Prefix(cacheId))
                .InvalidateAll()
                .SelectMany(_ => Akavache.BlobCache.Secure.Flush())
                .Wait();
        }
    }
}
