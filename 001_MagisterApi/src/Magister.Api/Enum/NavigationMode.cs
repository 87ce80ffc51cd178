/*
 * Three modes: Previous (0, the default), Next (1) and SamePage (2).
 */
namespace Magister.Api.Enum
{
    public enum NavigationMode
    {
        Previous = 0,
        Next = 1,
        SamePage = 2
    }
}
