namespace Magister.Api.Enum
{
    /// <summary>
    /// Statuses 0 to 10, each with a name; the one alias, Ingepland, equals GeroosterdHandmatig
    /// (2), and GeenStatus (0) is the default.
    /// </summary>
    public enum Status
    {
        GeenStatus = 0,
        GeroosterdAutomatisch = 1,
        GeroosterdHandmatig = 2,
        Gewijzigd = 3,
        VervallenHandmatig = 4,
        VervallenAutomatisch = 5,
        InGebruik = 6,
        Afgesloten = 7,
        Ingezet = 8,
        Verplaatst = 9,
        GewijzigdEnVerplaatst = 10,
        Ingepland = 2
    }
}
