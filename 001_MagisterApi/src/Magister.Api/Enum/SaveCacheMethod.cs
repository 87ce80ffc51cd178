namespace Magister.Api.Enum
{
    /// <summary>
    /// Only two values: Replace has the same value as ReplaceCache (0), and FromWebserviceAndSave
    /// has the same value as MergeCache (1).
    /// </summary>
    public enum SaveCacheMethod
    {
        ReplaceCache = 0,
        MergeCache = 1,
        Replace = 0,
        FromWebserviceAndSave = 1
    }
}
