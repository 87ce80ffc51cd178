using DravaRel.ViewModels.Services;
using NavigationService = DravaRel.ViewModels.Services.INavigationService;

namespace Magister.UI.OPCompatibility
{
    /// <summary>
    /// Groups the navigation and dialog services into one IUIServices object, handing back the
    /// instances given to the constructor.
    /// </summary>
    public class UIServices : IUIServices
    {
        private readonly INavigationService navigationService;
        private readonly IDialogService dialogService;

        /// <summary>
        /// Both services are stored without checks, so the properties return whatever was passed
        /// in, including null.
        /// </summary>
        public UIServices(INavigationService navigationService, IDialogService dialogService)
        {
            this.navigationService = navigationService;
            this.dialogService = dialogService;
        }

        /// <summary>
        /// Returns the same instance on every read.
        /// </summary>
        public INavigationService NavigationService => navigationService;

        public IDialogService DialogService => dialogService;

        public ITranslationService TranslationService => throw new System.NotImplementedException();
    }
}
