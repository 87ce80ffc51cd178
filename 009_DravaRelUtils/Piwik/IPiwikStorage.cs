/*
 * Key-value persistence contract; PiwikAnalytics keeps its visitor id and hit queue in it.
 */
namespace DravaRel.Utils.Piwik
{
    public interface IPiwikStorage
    {
        void Delete(string key);
        T Get<T>(string key);
        T Get<T>(string key, T defaultValue);
        bool HasKey(string key);
        void Put<T>(string key, T value);
    }
}
