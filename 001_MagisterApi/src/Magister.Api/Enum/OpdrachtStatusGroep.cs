namespace Magister.Api.Enum
{
    /// <summary>
    /// Four groups, 0 to 3; ActieInleveren has the same value as Openstaand, and Verlopen has the
    /// same value as Afgerond.
    /// </summary>
    public enum OpdrachtStatusGroep
    {
        Ingeleverd = 0,
        Openstaand = 1,
        Beoordeeld = 2,
        Afgerond = 3,
        ActieInleveren = 1,
        Verlopen = 3
    }
}
