/*
 * Defines four operation values, CREATE, READ, UPDATE and DELETE, numbered 0 to 3 in that order.
 */
namespace Magister.Api.Enum
{
    public enum Operation
    {
        CREATE,
        READ,
        UPDATE,
        DELETE
    }
}
