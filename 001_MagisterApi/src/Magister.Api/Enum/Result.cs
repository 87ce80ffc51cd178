namespace Magister.Api.Enum
{
    /// <summary>
    /// Two outcomes; Success is 0 and is therefore the default value.
    /// </summary>
    public enum Result
    {
        Success = 0,
        Failed = 1
    }
}
