/*
 * Stores JSON cache text as files under the app data directory, in one subfolder per CacheType
 * name, and is registered as the Xamarin.Forms ICacheIO dependency. Save, load and delete each
 * resolve the full path through CachePath and then lock on an object kept for that path. Two
 * operations on the same file in this instance therefore never overlap, while different files do
 * not block each other. CacheExists checks the file without taking the lock.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using Magister.Api.Interface;
using Magister.Droid.Helpers;
using Newtonsoft.Json;
using Xamarin.Essentials;

[assembly: Xamarin.Forms.Dependency(typeof(CacheIO))]
namespace Magister.Droid.Helpers
{
    public class CacheIO : ICacheIO
    {
        /// <summary>
        /// Holds one lock object per full path; an entry is added on first use and is never
        /// removed.
        /// </summary>
        private readonly ConcurrentDictionary<string, object> _locks = new ConcurrentDictionary<string, object>();

        public void SaveCache(string filename, string jsonCache, CacheType cachetype = CacheType.Data)
        {
            var path = CachePath(filename, cachetype);
            lock (_locks.GetOrAdd(path, id => new object()))
            {
                File.WriteAllText(path, jsonCache);
            }
        }

        public T LoadCache<T>(string filename, CacheType cachetype = CacheType.Data)
        {
            var path = CachePath(filename, cachetype);
            lock (_locks.GetOrAdd(path, id => new object()))
            {
                // A missing file gives default(T), such as null for a class type, instead of an
                // exception.
                return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : default(T);
            }
        }

        public bool CacheExists(string filename, CacheType cachetype = CacheType.Data)
        {
            return File.Exists(CachePath(filename, cachetype));
        }

        public void DeleteCache(string filename, CacheType cachetype = CacheType.Data)
        {
            var path = CachePath(filename, cachetype);
            lock (_locks.GetOrAdd(path, id => new object()))
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        private static string CachePath(string filename, CacheType cachetype)
        {
            // Null, empty or whitespace-only names throw before any folder is created.
            if (string.IsNullOrWhiteSpace(filename))
            {
                throw new ArgumentNullException(nameof(filename));
            }
            // CreateDirectory returns the folder whether or not it already existed, so the default
            // CacheType gives AppDataDirectory/Data on first use.
            var folder = Directory.CreateDirectory(Path.Combine(FileSystem.AppDataDirectory, cachetype.ToString()));
            return Path.Combine(folder.FullName, filename);
        }
    }
}
