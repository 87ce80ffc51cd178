namespace Magister.Api.Enum
{
    public enum Role
    {
        None = 0,
        Leerling = 1,
        Ouder = 2,
        Student = 1
    }
}
