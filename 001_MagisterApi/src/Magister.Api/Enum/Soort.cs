namespace Magister.Api.Enum
{
    /// <summary>
    /// Numbering starts at 1, so the default value 0 matches no name; Mail has the same value as
    /// Bericht.
    /// </summary>
    public enum Soort
    {
        Bericht = 1,
        Mededeling = 2,
        Mail = 1
    }
}
