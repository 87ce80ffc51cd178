/*
 * Holds the navigation, dialog and translation services behind IUIServices. The constructor
 * rejects each null argument with an ArgumentNullException naming that parameter, so the three
 * properties are never null.
 */
using System;

namespace DravaRel.ViewModels.Services
{
    public class UIServices : IUIServices
    {
        public UIServices(INavigationService navigationService, IDialogService dialogService,
            ITranslationService translationService)
        {
            NavigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            DialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));
            TranslationService = translationService ?? throw new ArgumentNullException(nameof(translationService));
        }

        public INavigationService NavigationService { get; }
        public IDialogService DialogService { get; }
        public ITranslationService TranslationService { get; }
    }
}
