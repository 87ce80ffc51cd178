/*
 * Ways a read can combine cache and remote source; the last three names are aliases of earlier
 * values.
 */
namespace DravaRel.Utils.Services
{
    public enum RepoGetType
    {
        Cache,
        Fetch,
        ForceFetch,
        GetOrFetch,
        GetAndFetch,
        GetAndForceFetch,

        CachedOrFetch = GetOrFetch,
        CacheAndRemote = GetAndFetch,
        GetAndFetchLatest = ForceFetch
    }
}
