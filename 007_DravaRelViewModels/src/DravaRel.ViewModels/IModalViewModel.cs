/*
 * Declares OnBackButtonPressed, which returns a bool to its caller.
 */
namespace DravaRel.ViewModels
{
    public interface IModalViewModel
    {
        bool OnBackButtonPressed();
    }
}
