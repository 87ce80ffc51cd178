namespace Magister.Api.Providers.Enum
{
    public enum Operation
    {
        CREATE,
        READ,
        UPDATE,
        DELETE
    }
}
