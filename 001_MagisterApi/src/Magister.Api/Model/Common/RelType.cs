/*
 * Holds the relation values Prev, Self and Next, with Unkown as 0 and so the value of any unset
 * field.
 */
namespace Magister.Api.Model.Common {
    public enum RelType {
        Unkown,
        Prev,
        Self,
        Next
    }
}
