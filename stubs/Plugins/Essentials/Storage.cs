// Stand-in for Xamarin.Essentials (not served): FileSystem folders (under Plugins.PhoneState.AppDataDirectory,
// which the host sets), Preferences and SecureStorage kept as JSON files in that folder (SecureStorage is not
// encrypted here).
using System;
using System.Threading.Tasks;
using Plugins;

namespace Xamarin.Essentials
{
    public static class FileSystem
    {
        public static string AppDataDirectory
        {
            get => PhoneState.AppDataDirectory;
            // Settable only in this stub; in Essentials this property is read-only.
            set => PhoneState.AppDataDirectory = value;
        }

        /// <summary>
        /// A subfolder of the app data folder here, not the separate platform cache folder that
        /// Essentials gives.
        /// </summary>
        public static string CacheDirectory => System.IO.Directory.CreateDirectory(System.IO.Path.Combine(PhoneState.AppDataDirectory, "cache")).FullName;
    }

    public static class Preferences
    {
        private static readonly JsonFileStore Store = new JsonFileStore("preferences.json");

        public static bool ContainsKey(string key) => Store.ContainsKey(key);
        public static void Remove(string key) => Store.Remove(key);
        public static void Clear() => Store.Clear();

        public static string Get(string key, string defaultValue) => Store.Get(key, defaultValue);
        public static bool Get(string key, bool defaultValue) => Store.Get(key, defaultValue);
        public static int Get(string key, int defaultValue) => Store.Get(key, defaultValue);
        public static long Get(string key, long defaultValue) => Store.Get(key, defaultValue);
        public static double Get(string key, double defaultValue) => Store.Get(key, defaultValue);
        public static DateTime Get(string key, DateTime defaultValue) => Store.Get(key, defaultValue);

        public static void Set(string key, string value) => Store.Set(key, value);
        public static void Set(string key, bool value) => Store.Set(key, value);
        public static void Set(string key, int value) => Store.Set(key, value);
        public static void Set(string key, long value) => Store.Set(key, value);
        public static void Set(string key, double value) => Store.Set(key, value);
        public static void Set(string key, DateTime value) => Store.Set(key, value);
    }

    public static class SecureStorage
    {
        private static readonly JsonFileStore Store = new JsonFileStore("securestorage.json");

        public static Task<string> GetAsync(string key) => Task.FromResult(Store.Get<string>(key, null));

        public static Task SetAsync(string key, string value)
        {
            Store.Set(key, value);
            return Task.CompletedTask;
        }

        public static bool Remove(string key) => Store.Remove(key);

        public static void RemoveAll() => Store.Clear();
    }
}
