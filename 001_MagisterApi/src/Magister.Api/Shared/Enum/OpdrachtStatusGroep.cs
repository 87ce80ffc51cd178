namespace Magister.Api.Enum
{
    public enum OpdrachtStatusGroep
    {
        Ingeleverd = 0,
        Openstaand = 1,
        Beoordeeld = 2,
        Afgerond = 3
    }
}
