/*
 * Declares an empty interface with no members to implement.
 */
namespace DravaRel.ViewModels
{
    public interface IViewModel
    {
    }
}
