/*
 * Stores and reads string content by file name, in one of two areas chosen by CacheType; every
 * method defaults to the Data area.
 */
namespace Magister.Api.Interface
{
    public enum CacheType
    {
        UserAccounts = 0,
        Data = 1,
    }

    public interface ICacheIO
    {
        void SaveCache(string filename, string jsonCache, CacheType cachetype = CacheType.Data);

        /// <summary>
        /// Returns T, so any conversion from the stored string happens inside the implementation.
        /// </summary>
        T LoadCache<T>(string filename, CacheType cachetype = CacheType.Data);

        bool CacheExists(string filename, CacheType cachetype = CacheType.Data);

        void DeleteCache(string filename, CacheType cachetype = CacheType.Data);
    }
}
