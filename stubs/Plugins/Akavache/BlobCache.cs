// Stand-in for Akavache (not served): blob caches that keep objects by key with an optional expiry, serialized
// with Newtonsoft.Json, and answer with IObservables like Akavache. InMemoryBlobCache keeps them in memory;
// PersistentBlobCache also writes them to a JSON file (e.g. under the app data folder) on every change. The JSON
// settings are BlobCache.SerializerSettings, else the JsonSerializerSettings registered in Splat, else defaults.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Plugins;

namespace Akavache
{
    /// <summary>
    /// Secure here is the same plain JSON file cache as LocalMachine under a different file name,
    /// while Akavache encrypts what its Secure cache stores.
    /// </summary>
    public interface IBlobCache : IDisposable
    {
        IScheduler Scheduler { get; }
        IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null);
        IObservable<byte[]> Get(string key);
        IObservable<IEnumerable<string>> GetAllKeys();
        IObservable<DateTimeOffset?> GetCreatedAt(string key);
        IObservable<Unit> Invalidate(string key);
        IObservable<Unit> InvalidateAll();
        IObservable<Unit> Flush();
        IObservable<Unit> Vacuum();
        IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null);
        IObservable<T> GetObject<T>(string key);
        IObservable<IEnumerable<T>> GetAllObjects<T>();
        IObservable<DateTimeOffset?> GetObjectCreatedAt<T>(string key);
        IObservable<Unit> InvalidateObject<T>(string key);
        IObservable<Unit> InvalidateAllObjects<T>();
    }

    public static class Registrations
    {
        public static void Start(string applicationName)
        {
            if (!string.IsNullOrEmpty(applicationName))
                BlobCache.ApplicationName = applicationName;
        }
    }

    public static class BlobCache
    {
        private static readonly object Gate = new object();
        private static IBlobCache inMemory;
        private static IBlobCache localMachine;
        private static IBlobCache secure;

        public static string ApplicationName { get; set; } = Assembly.GetEntryAssembly()?.GetName().Name ?? "App";

        public static JsonSerializerSettings SerializerSettings { get; set; }

        public static IBlobCache InMemory { get { lock (Gate) return inMemory ??= new InMemoryBlobCache(); } }
        public static IBlobCache LocalMachine { get { lock (Gate) return localMachine ??= new PersistentBlobCache(CacheFile("localmachine")); } }
        public static IBlobCache Secure { get { lock (Gate) return secure ??= new PersistentBlobCache(CacheFile("secure")); } }

        // Drops the shared caches (a later access opens them again, e.g. in a changed app data folder).
        public static void Shutdown()
        {
            lock (Gate)
            {
                inMemory?.Dispose();
                localMachine?.Dispose();
                secure?.Dispose();
                inMemory = localMachine = secure = null;
            }
        }

        private static string CacheFile(string name) => Path.Combine(PhoneState.AppDataDirectory, "akavache", ApplicationName, name + ".json");

        internal static JsonSerializerSettings EffectiveSettings() => SerializerSettings ?? SettingsFromSplat() ?? new JsonSerializerSettings();

        private static JsonSerializerSettings SettingsFromSplat()
        {
            try
            {
                var current = Type.GetType("Splat.Locator, Splat")?.GetProperty("Current", BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
                if (current == null)
                    return null;
                var getService = new[] { current.GetType() }.Concat(current.GetType().GetInterfaces())
                    .Select(t => t.GetMethod("GetService", new[] { typeof(Type), typeof(string) }))
                    .FirstOrDefault(m => m != null);
                return getService?.Invoke(current, new object[] { typeof(JsonSerializerSettings), null }) as JsonSerializerSettings;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class InMemoryBlobCache : IBlobCache
    {
        protected readonly object Gate = new object();
        protected Dictionary<string, CacheEntry> Entries = new Dictionary<string, CacheEntry>();
        private bool disposed;

        public InMemoryBlobCache(IScheduler scheduler = null) => Scheduler = scheduler ?? ImmediateScheduler.Instance;

        public IScheduler Scheduler { get; }

        public IObservable<Unit> Insert(string key, byte[] data, DateTimeOffset? absoluteExpiration = null) =>
            Put(key, data, absoluteExpiration, null);

        public IObservable<byte[]> Get(string key) =>
            TryGet(key, out var entry) ? Observable.Return(entry.Data, Scheduler) : NotFound<byte[]>(key);

        public IObservable<IEnumerable<string>> GetAllKeys()
        {
            lock (Gate)
                return Observable.Return(Live().Select(e => e.Key).ToList().AsEnumerable(), Scheduler);
        }

        public IObservable<DateTimeOffset?> GetCreatedAt(string key) =>
            Observable.Return(TryGet(key, out var entry) ? entry.CreatedAt : (DateTimeOffset?)null, Scheduler);

        public IObservable<Unit> Invalidate(string key) => Change(() => Entries.Remove(key));

        public IObservable<Unit> InvalidateAll() => Change(() => Entries.Clear());

        public IObservable<Unit> Vacuum() =>
            Change(() =>
            {
                foreach (var key in Entries.Where(e => IsExpired(e.Value)).Select(e => e.Key).ToList())
                    Entries.Remove(key);
            });

        public IObservable<Unit> Flush()
        {
            lock (Gate)
                Persist();
            return Observable.Return(Unit.Default, Scheduler);
        }

        public IObservable<Unit> InsertObject<T>(string key, T value, DateTimeOffset? absoluteExpiration = null)
        {
            var json = JsonConvert.SerializeObject(value, typeof(T), BlobCache.EffectiveSettings());
            return Put(key, Encoding.UTF8.GetBytes(json), absoluteExpiration, typeof(T));
        }

        public IObservable<T> GetObject<T>(string key)
        {
            if (!TryGet(key, out var entry))
                return NotFound<T>(key);
            try
            {
                return Observable.Return(Deserialize<T>(entry), Scheduler);
            }
            catch (JsonException e)
            {
                return Observable.Throw<T>(e, Scheduler);
            }
        }

        public IObservable<IEnumerable<T>> GetAllObjects<T>()
        {
            List<CacheEntry> matching;
            lock (Gate)
                matching = Live().Select(e => e.Value).Where(e => HoldsType<T>(e)).ToList();
            return Observable.Return(matching.Select(Deserialize<T>).ToList().AsEnumerable(), Scheduler);
        }

        public IObservable<DateTimeOffset?> GetObjectCreatedAt<T>(string key) => GetCreatedAt(key);

        public IObservable<Unit> InvalidateObject<T>(string key) => Invalidate(key);

        public IObservable<Unit> InvalidateAllObjects<T>() =>
            Change(() =>
            {
                foreach (var key in Entries.Where(e => HoldsType<T>(e.Value)).Select(e => e.Key).ToList())
                    Entries.Remove(key);
            });

        public void Dispose()
        {
            lock (Gate)
            {
                if (disposed)
                    return;
                Persist();
                disposed = true;
            }
        }

        protected virtual void Persist()
        {
        }

        private IObservable<Unit> Put(string key, byte[] data, DateTimeOffset? absoluteExpiration, Type type)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            return Change(() => Entries[key] = new CacheEntry
            {
                Data = data,
                CreatedAt = DateTimeOffset.Now,
                ExpiresAt = absoluteExpiration,
                TypeName = type?.AssemblyQualifiedName
            });
        }

        private IObservable<Unit> Change(Action change)
        {
            lock (Gate)
            {
                if (disposed)
                    return Observable.Throw<Unit>(new ObjectDisposedException(GetType().Name), Scheduler);
                change();
                Persist();
            }
            return Observable.Return(Unit.Default, Scheduler);
        }

        private bool TryGet(string key, out CacheEntry entry)
        {
            lock (Gate)
                return Entries.TryGetValue(key, out entry) && !IsExpired(entry);
        }

        private IEnumerable<KeyValuePair<string, CacheEntry>> Live() => Entries.Where(e => !IsExpired(e.Value));

        private IObservable<T> NotFound<T>(string key) =>
            Observable.Throw<T>(new KeyNotFoundException($"The given key '{key}' was not present in the cache."), Scheduler);

        private static bool IsExpired(CacheEntry entry) => entry.ExpiresAt.HasValue && entry.ExpiresAt.Value <= DateTimeOffset.Now;

        private static bool HoldsType<T>(CacheEntry entry)
        {
            if (entry.TypeName == null)
                return false;
            var stored = Type.GetType(entry.TypeName, false);
            return stored != null && typeof(T).IsAssignableFrom(stored);
        }

        private static T Deserialize<T>(CacheEntry entry) =>
            JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(entry.Data), BlobCache.EffectiveSettings());

        public sealed class CacheEntry
        {
            public byte[] Data { get; set; }
            public DateTimeOffset CreatedAt { get; set; }
            public DateTimeOffset? ExpiresAt { get; set; }
            public string TypeName { get; set; }
        }
    }

    public class PersistentBlobCache : InMemoryBlobCache
    {
        public PersistentBlobCache(string filePath, IScheduler scheduler = null) : base(scheduler)
        {
            FilePath = filePath;
            if (File.Exists(filePath))
                Entries = JsonConvert.DeserializeObject<Dictionary<string, CacheEntry>>(File.ReadAllText(filePath)) ?? new Dictionary<string, CacheEntry>();
        }

        public string FilePath { get; }

        protected override void Persist()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            var temp = FilePath + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(Entries));
            File.Move(temp, FilePath, true);
        }
    }
}
