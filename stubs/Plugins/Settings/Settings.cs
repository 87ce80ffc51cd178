// Stand-in for Plugin.Settings (Xam.Plugins.Settings; not served): settings kept in settings.json in the app
// data folder (Plugins.PhoneState.AppDataDirectory).
using System;
using Plugins;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only the int, string, Guid and bool overloads are declared; the ISettings of Plugin.Settings
    /// also has overloads for other types such as long, double and DateTime, and a Clear method.
    /// </summary>
    public interface ISettings
    {
        int GetValueOrDefault(string key, int defaultValue, string fileName = null);
        string GetValueOrDefault(string key, string defaultValue, string fileName = null);
        Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null);
        bool GetValueOrDefault(string key, bool defaultValue, string fileName = null);
        bool AddOrUpdateValue(string key, int value, string fileName = null);
        bool AddOrUpdateValue(string key, string value, string fileName = null);
        bool AddOrUpdateValue(string key, Guid value, string fileName = null);
        bool AddOrUpdateValue(string key, bool value, string fileName = null);
        void Remove(string key, string fileName = null);
        bool Contains(string key, string fileName = null);
    }
}

namespace Plugin.Settings
{
    using Plugin.Settings.Abstractions;

    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();

        private sealed class FileSettings : ISettings
        {
            private static JsonFileStore Store(string fileName) => new JsonFileStore((fileName ?? "settings") + ".json");

            public int GetValueOrDefault(string key, int defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);
            public string GetValueOrDefault(string key, string defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);
            public Guid GetValueOrDefault(string key, Guid defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);
            public bool GetValueOrDefault(string key, bool defaultValue, string fileName = null) => Store(fileName).Get(key, defaultValue);

            public bool AddOrUpdateValue(string key, int value, string fileName = null) => Put(fileName, key, value);
            public bool AddOrUpdateValue(string key, string value, string fileName = null) => Put(fileName, key, value);
            public bool AddOrUpdateValue(string key, Guid value, string fileName = null) => Put(fileName, key, value);
            public bool AddOrUpdateValue(string key, bool value, string fileName = null) => Put(fileName, key, value);

            public void Remove(string key, string fileName = null) => Store(fileName).Remove(key);
            public bool Contains(string key, string fileName = null) => Store(fileName).ContainsKey(key);

            private static bool Put<T>(string fileName, string key, T value)
            {
                var store = Store(fileName);
                var changed = !store.ContainsKey(key) || !Equals(store.Get(key, default(T)), value);
                store.Set(key, value);
                return changed;
            }
        }
    }
}
