namespace Magister.Api.Enum
{
    public enum VerantwoordingType
    {
        None = 0,
        Absent = 1,
        Telaat = 2,
        Ziek = 3,
        Uitgestuurd = 4,
        Present = 5,
        Vrijstelling = 6,
        MateriaalVergeten = 7,
        HuiswerkVergeten = 8
    }
}
