/*
 * Bit flags that can be combined with OR; for example, Add | Update gives 3. New equals Add, and
 * Unknown (0) means that no flag is set.
 */
namespace Magister.Api.Enum
{
    [System.Flags]
    public enum ChangeFlags
    {
        Unknown = 0,
        Add = 1,
        Update = 2,
        Remove = 4,
        Replace = 8,
        Refresh = 16,
        Selected = 32,
        ObjectState = 64,
        New = 1
    }
}
