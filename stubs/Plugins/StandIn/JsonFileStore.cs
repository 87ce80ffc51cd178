// Stand-in support (not a real library): a small key/value store kept as one JSON file in the app data folder,
// used by the Preferences, SecureStorage, Plugin.Settings and SimpleStorage stand-ins. The file is read on each
// call, so a changed data folder takes effect at once.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Plugins
{
    /// <summary>
    /// All instances share one static lock, and writes go to a .tmp file that then replaces the
    /// target. A missing file reads as empty. Get returns defaultValue for a stored null when T is
    /// non-nullable, and for a value that fails to convert.
    /// </summary>
    internal sealed class JsonFileStore
    {
        private static readonly object Gate = new object();
        private readonly string fileName;

        public JsonFileStore(string fileName) => this.fileName = fileName;

        private string FilePath => Path.Combine(PhoneState.AppDataDirectory, fileName);

        public bool ContainsKey(string key)
        {
            lock (Gate)
                return Load().ContainsKey(key);
        }

        public T Get<T>(string key, T defaultValue)
        {
            lock (Gate)
            {
                if (!Load().TryGetValue(key, out var token) || token == null || token.Type == JTokenType.Null && default(T) != null)
                    return defaultValue;
                try
                {
                    return token.ToObject<T>();
                }
                catch (Exception e) when (e is JsonException || e is ArgumentException || e is FormatException || e is InvalidCastException)
                {
                    return defaultValue;
                }
            }
        }

        public void Set<T>(string key, T value)
        {
            lock (Gate)
            {
                var all = Load();
                all[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Save(all);
            }
        }

        public bool Remove(string key)
        {
            lock (Gate)
            {
                var all = Load();
                if (!all.Remove(key))
                    return false;
                Save(all);
                return true;
            }
        }

        public void Clear()
        {
            lock (Gate)
                Save(new Dictionary<string, JToken>());
        }

        private Dictionary<string, JToken> Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new Dictionary<string, JToken>();
            return JsonConvert.DeserializeObject<Dictionary<string, JToken>>(File.ReadAllText(path)) ?? new Dictionary<string, JToken>();
        }

        private void Save(Dictionary<string, JToken> all)
        {
            var path = FilePath;
            var temp = path + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(all, Formatting.Indented));
            File.Move(temp, path, true);
        }
    }
}
