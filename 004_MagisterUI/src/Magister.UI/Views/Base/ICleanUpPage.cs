/*
 * NavigationService.OnModalPopped calls Popped on each page of a popped modal.
 */
namespace Magister.UI.Views.Base
{
    public interface ICleanUpPage
    {
        void Popped();
    }
}
