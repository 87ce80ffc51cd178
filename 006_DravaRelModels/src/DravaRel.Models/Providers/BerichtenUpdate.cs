/*
 * Update modes run from 0 to 2. Default, Update and Refresh are second names for LoadMore,
 * FetchLatest and ForceRefresh.
 */
namespace DravaRel.Models.Providers
{
    public enum BerichtenUpdate
    {
        LoadMore,
        FetchLatest,
        ForceRefresh,
        Default = LoadMore,
        Update = FetchLatest,
        Refresh = ForceRefresh
    }
}
