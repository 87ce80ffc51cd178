/*
 * Holds five access types, with None as 0 and so the default. Read is 1 and Create is 2, which is
 * the reverse of Operation, so a cast between the two enums gives a mismatched value.
 */
namespace Magister.Api.Service.Dto {
    public enum AccessTypeDto {
        None,
        Read,
        Create,
        Update,
        Delete
    }
}
