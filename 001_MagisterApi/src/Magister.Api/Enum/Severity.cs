namespace Magister.Api.Enum
{
    /// <summary>
    /// Severities rising from Warning (0) through Error to Critical (2), so comparing the numbers
    /// orders them.
    /// </summary>
    public enum Severity
    {
        Warning = 0,
        Error = 1,
        Critical = 2
    }
}
