namespace DravaRel.Models.Providers
{
    public enum BerichtenUpdate
    {
        LoadMore,
        FetchLatest,
        ForceRefresh
    }
}
