namespace Magister.Api.Enum
{
    public enum SaveCacheMethod
    {
        ReplaceCache = 0,
        MergeCache = 1
    }
}
