/*
 * Backs the profile page. It exposes the active account, commands that navigate to the about,
 * settings and feedback pages, commands that open external addresses, and a command to change
 * account. Initialization loads person details and photo for the active account's employee
 * together. Changing account runs as a chain: a connectivity check, a confirmation dialog, then
 * clearing the model, revoking the refresh token and resetting the application. A stage that emits
 * nothing stops the rest of the chain.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Extensions;
using DravaRel.Models.Providers;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public class ProfielViewModel : ViewModelBase
    {
        public ProfielViewModel(
            IModel model, IServices services,
            IIdentityAccessManagement identityAccessManagement)
            : base (model, services)
        {
            // A missing dependency is rejected at construction rather than when ChangeAccount
            // later needs it to revoke the token.
            IdentityAccessManagement = identityAccessManagement ??
                                       throw new ArgumentNullException(nameof(identityAccessManagement));
        }
        public ICommand OverDezeAppCommand => 
            Commands.GetLogCommand(async () => await NavigateToOverDezeApp());

        public ICommand InstellingenCommand => 
            Commands.GetLogCommand(async () => await NavigateToInstellingen());

        public ICommand FeedbackCommand => new Command(async () => await OnFeedbackTapped());

        public ICommand ManageAccountCommand => new Command(async () => await OnManageAccountTapped());

        public ICommand HelpCommand => new Command(async () => await OnHelpTapped());

        public ICommand ChangeAccountCommand => 
            Commands.GetLogCommand(() => OnChangeAccountTapped());

        /// <summary>
        /// Built anew from a fixed address on every read; OnHelpTapped hands it to the navigation
        /// service to open on the device.
        /// </summary>
        public Uri CijferUitlegUri => new Uri("https://www.vendor.example/onderwijzend-personeel/" +
                      "app-docent/cijferinvoer-en-uitgesteld-publiceren/");

        /// <summary>
        /// Read through on each access, so it reflects whichever account is active at that moment.
        /// </summary>
        public UserAccount User => Model.Accounts.ActiveUserAccount;

        /// <summary>
        ///   The identity access tool to revoke the token.
        /// </summary>
        internal IIdentityAccessManagement IdentityAccessManagement { get; }

        /// <summary>
        /// Merge subscribes to both loads at once. The returned sequence completes when both
        /// complete, and an error in either ends it.
        /// </summary>
        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // Needed for profile info.
            return Observable.Merge(Model.Personen.ExtendPersoonWithDetails(Model.Accounts.ActiveUserAccount.Medewerker),
                    Model.Personen.ExtendPersonWithFoto(Model.Accounts.ActiveUserAccount.Medewerker));
        }

        private Task NavigateToOverDezeApp() =>
            Services.UI.NavigationService.NavigateAsync(GetViewName<OverDezeAppViewModel>());

        private Task NavigateToInstellingen() =>
            Services.UI.NavigationService.NavigateAsync(GetViewName<InstellingenViewModel>());
        
        private Task OnFeedbackTapped() =>
            Services.UI.NavigationService.NavigateAsync(GetViewName<FeedbackViewModel>(), useModalNavigation:true);

        private async Task OnManageAccountTapped()
        {
            // The profile address is fetched from the model for the active account before it is
            // handed to the device.
            var uri = await Model.Accounts.GetProfileUri(
                Model.Accounts.ActiveUserAccount);

            Services.UI.NavigationService.DeviceOpenUri(uri);
        }

        private Task OnHelpTapped()
        {
            if (CijferUitlegUri != null)
                Services.UI.NavigationService.DeviceOpenUri(CijferUitlegUri);

            return Task.CompletedTask;
        }

        /// <summary>
        /// If offline, IsOnline shows a dialog and then completes empty, so nothing downstream
        /// runs. If the user cancels the confirmation, Where drops the false result and
        /// ChangeAccount never runs.
        /// </summary>
        private IObservable<Unit> OnChangeAccountTapped() =>
            IsOnline()
                .SelectMany(_ => ConfirmAccountChange())
                .SelectMany(_ => ChangeAccount());

        private IObservable<Unit> IsOnline() =>
            Services.Connectivity.IsConnected ?
                Observable.Return(Unit.Default) :
                Observable
                    .FromAsync(() => Services.UI.DialogService.ShowNoInternetDialog())
                    .SelectMany(_ => Observable.Empty<Unit>());

        private IObservable<Unit> ConfirmAccountChange() =>
            Observable
                .FromAsync(() => Services.UI.DialogService.DisplayAlertAsync(
                                 () => AppResources.ChangeAccountTitle,
                                 () => AppResources.ChangeAccountMessage,
                                 () => AppResources.LogoutLabel,
                                 () => AppResources.CancelLabel),
                    RxApp.MainThreadScheduler)
                .Where(confirmed => confirmed)
                .ToUnit();

        private async Task<Unit> ChangeAccount()
        {
            // Order matters. ClearModel returns the user whose refresh token is then revoked, and
            // the reset uses login options that keep that user's pincode and biometrics.
            var user = await Services.Application.ClearModel();
            await IdentityAccessManagement.RevokeIamConnection(user.RefreshToken).DefaultLogOnException();
            await Services.Application.ResetApplication(LoginOptions.KeepPincodeAndBiometrics(user));
            return Unit.Default;
        }
    }
}
