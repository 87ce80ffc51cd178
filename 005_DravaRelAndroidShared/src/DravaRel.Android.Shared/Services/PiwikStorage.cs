/*
 * Implements Piwik's key-value storage on top of a SimpleStorage group named "xamarin.piwik". Each
 * method forwards straight to that group, so values persist wherever SimpleStorage keeps them. The
 * initializer registers this class as a singleton.
 */
using DravaRel.Utils.Piwik;
using PerpetualEngine.Storage;

namespace DravaRel.Android.Shared.Services
{
    public class PiwikStorage : IPiwikStorage
    {
        private readonly SimpleStorage storage = SimpleStorage.EditGroup("xamarin.piwik");

        public void Delete(string key)
        {
            storage.Delete(key);
        }

        public T Get<T>(string key)
        {
            return storage.Get<T>(key);
        }

        public T Get<T>(string key, T defaultValue)
        {
            return storage.Get<T>(key, defaultValue);
        }

        public bool HasKey(string key)
        {
            return storage.HasKey(key);
        }

        public void Put<T>(string key, T value)
        {
            storage.Put(key, value);
        }
    }
}
