/*
 * Groups the navigation, dialog and translation services behind one UI-facing interface.
 */
namespace DravaRel.ViewModels.Services
{
    public interface IUIServices
    {
        INavigationService NavigationService { get; }
        IDialogService DialogService { get; }
        ITranslationService TranslationService { get; }
    }
}
