namespace Magister.Api.Enum
{
    /// <summary>
    /// Statuses 0 to 8 with no name for 6; Geopend has the same value as Gestart (2), and
    /// OpdrachtNieuw has the same value as NietGestart (5).
    /// </summary>
    public enum OpdrachtStatus
    {
        Geen = 0,
        Beoordeeld = 1,
        Gestart = 2,
        Herkansing = 3,
        Ingeleverd = 4,
        NietGestart = 5,
        OpnieuwInleveren = 7,
        NietIngeleverd = 8,
        Geopend = 2,
        OpdrachtNieuw = 5
    }
}
