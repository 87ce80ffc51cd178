// Stand-in for PerpetualEngine.Storage (SimpleStorage; not served): each group is a JSON file in the app data
// folder (Plugins.PhoneState.AppDataDirectory). SetContext takes the Android context as object and ignores it.
using Plugins;

namespace PerpetualEngine.Storage
{
    public class SimpleStorage
    {
        private readonly JsonFileStore store;

        private SimpleStorage(string group) => store = new JsonFileStore("simplestorage-" + group + ".json");

        public static SimpleStorage EditGroup(string group) => new SimpleStorage(group);

        public static void SetContext(object context)
        {
        }

        public bool HasKey(string key) => store.ContainsKey(key);
        public void Delete(string key) => store.Remove(key);
        public T Get<T>(string key) => store.Get(key, default(T));
        public T Get<T>(string key, T defaultValue) => store.Get(key, defaultValue);
        public void Put<T>(string key, T value) => store.Set(key, value);
    }
}
