/*
 * Signs a user in through an external browser and turns the result into a saved, active account.
 * It then goes to the main page, to pincode choice or to pincode entry. Sign-in starts when
 * connectivity comes up with no active account, or from Initialize when navigation brings a
 * LoginOptions or a PincodeDone, which cancels the connectivity trigger. While connected, a failed
 * browser sign-in is repeated. UpdateAndUseUserAccount is the shared step that refreshes the
 * account, checks its role and pincode, and picks where to navigate.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Extensions;
using DravaRel.Models.Providers;
using DravaRel.Utils;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http.ServiceExceptions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly IIdentityAccessManagement identityAccessManagement;
        /// <summary>
        /// Subscription that starts the browser sign-in on connecting; Initialize disposes it when
        /// navigation supplies its own sign-in.
        /// </summary>
        private readonly IDisposable loginWhenConnected;

        public LoginViewModel(IModel model, IServices services, IIdentityAccessManagement identityAccessManagement)
            : base(model, services)
        {
            this.identityAccessManagement = identityAccessManagement ?? throw new ArgumentNullException(nameof(identityAccessManagement));

            this.SetupAndDisposeConnectivity(vm => vm.IsConnected);

            // Each change of IsConnected to true while no account is active starts a separate,
            // self-retrying sign-in run.
            loginWhenConnected = this.WhenValueChanged(_ => IsConnected)
                .Where(isConnected => isConnected && Model.Accounts.ActiveUserAccount == null) // a stored account signs in through Initialize
                .ObserveOn(RxApp.MainThreadScheduler) // after Initialize, whose sign-in (with its options) may take its place
                .SelectMany(_ => ShowLoginRecursive())
                .Subscribe()
                .DisposeWith(Subscriptions);
        }

        /// <summary>
        /// True while an account is processed or a navigation starts; reset to false at every start
        /// or retry of the browser sign-in.
        /// </summary>
        public bool IsBusy { get; internal set; }

        /// <summary>
        /// Hides the base member of the same name; this is the value the connectivity subscription
        /// and ShowLoginRecursive read.
        /// </summary>
        public new bool IsConnected { get; internal set; }

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            parameters.TryGetValue("PincodeFlow", out PincodeDone done);
            parameters.TryGetValue("login", out LoginOptions loginOptions);

            // With neither parameter present, Initialize does nothing and the connectivity trigger
            // stays in charge.
            if (loginOptions != null || done != null)
            {
                loginWhenConnected.Dispose(); // this sign-in takes the place of the one started on connecting

                // A pincode just chosen in the pincode flow is stored on the account, which is
                // then handled as new and already pin-authenticated, so its update errors
                // propagate.
                if (done?.EnteredNewPincode ?? false)
                {
                    done.UserAccount.SetPincode(done.NewPincode);
                    return UpdateAndUseUserAccount(done.UserAccount, true, true).ToObservable().ToUnit();
                }

                // Options with no stored account: the browser sign-in runs with their tenant, user
                // name, pincode and biometrics setting.
                if (Model.Accounts.ActiveUserAccount == null)
                {
                    return ShowLoginRecursive(loginOptions);
                }

                // A stored account is refreshed; arriving from the pincode flow counts as
                // pin-authenticated, while arriving with options alone leads to pincode entry.
                return UpdateAndUseUserAccount(Model.Accounts.ActiveUserAccount, done != null, false).ToObservable().ToUnit();
            }

            return Observable.Return(Unit.Default);
        }

        public override void OnResume()
        { }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            // Returning here from the pincode flow runs the same Initialize path with the incoming
            // parameters.
            parameters.TryGetValue("PincodeFlow", out PincodeDone done);

            if (done != null)
            {
                ((IInitialize)this).Initialize(parameters);
            }
        }

        /// <summary>
        /// Completes without emitting once a sign-in succeeds or the device is offline. Each
        /// failure emits one Unit and then starts another attempt with the same options, so it
        /// keeps going while sign-ins fail and the device stays connected.
        /// </summary>
        internal IObservable<Unit> ShowLoginRecursive(LoginOptions loginOptions = null)
        {
            loginOptions = loginOptions ?? new LoginOptions();

            IsBusy = false;

            if (!IsConnected)
            {
                return Observable.Empty<Unit>();
            }

            // Every failure becomes false. OnBrowserCompleted catches its own exceptions, and
            // Catch turns any other error into an alert plus false. Where passes only those false
            // results on to trigger the retry.
            return identityAccessManagement.LoginExternalBrowser(loginOptions.TenantId, loginOptions.UserName)
                .ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(authResult => OnBrowserCompleted(authResult, loginOptions).ToObservable())
                .ObserveOn(RxApp.MainThreadScheduler)
                .Catch((Exception ex) => OnAuthError(ex).ToObservable())
                .Where(succeeded => !succeeded)
                .SelectMany(_ => Observable.Concat(
                    Observable.Return(Unit.Default),
                    ShowLoginRecursive(loginOptions)));
        }

        /// <summary>
        /// Returns false only for an account without the docent role; returns true after navigating
        /// to pincode choice or onward. Errors from saving or navigating propagate to the caller.
        /// </summary>
        internal async Task<bool> UpdateAndUseUserAccount(UserAccount userAccount, bool pinAuthenticated, bool isNewAccount)
        {
            IsBusy = true;

            // Refresh errors are rethrown for a new account or for NoAccessToMagisterException;
            // otherwise a stored account continues with the data it already holds.
            await Model.Accounts
                .UpdateUserAccount(userAccount)
                .HandleException(
                    ex => (isNewAccount || ex is NoAccessToMagisterException)
                        ? Task.FromException(ex)
                        : Task.CompletedTask);

            if (!userAccount.HasDocentRol)
            {
                await IncorrectRolErrorHandling(userAccount);
                return false;
            }

            // Without a pincode, the account is neither activated nor saved here; the pincode
            // choice page receives it instead.
            if (string.IsNullOrWhiteSpace(userAccount.Pincode))
            {
                await NavigateToPincodeKeuze(userAccount);
                return true;
            }

            await Model.Personen.ExtendPersoonWithDetails(userAccount.Medewerker, false)
                .ToTask()
                .HandleException(
                    ex => (isNewAccount || ex is NoAccessToMagisterException)
                        ? Task.FromException(ex)
                        : Task.CompletedTask);

            Model.Accounts.SetActiveUser(userAccount);

            await Model.Accounts.Save(userAccount);

            // Pin-authenticated accounts go straight to the main page; others must first enter
            // their pincode.
            await (pinAuthenticated
                ? NavigateToMain()
                : HandlePincodeInvoeren(new AuthenticateViewModel(userAccount), false));

            return true;
        }

        /// <summary>
        /// An unauthenticated result or a failed account update returns false, which makes
        /// ShowLoginRecursive try again; the default error handler shows the exception first.
        /// </summary>
        private async Task<bool> OnBrowserCompleted(AuthResult authResult, LoginOptions loginOptions)
        {
            if (authResult.IsAuthenticated)
            {
                var userAccount = Model.Accounts.CreateUserAccount(
                    authResult.UserInfo,
                    authResult.IAMTokens,
                    loginOptions.Pincode,
                    loginOptions.BiometricsEnabled);

                try
                {
                    return await UpdateAndUseUserAccount(userAccount, true, true);
                }
                catch (Exception ex)
                {
                    await Services.DefaultOnErrorAsync()(ex);
                }
            }

            return false;
        }

        private async Task<bool> OnAuthError(Exception e)
        {
            Services.Logger.TrackError(e);

            await Services.UI.DialogService.DisplayAlertAsync(
                () => AppResources.LoginFailedTitle,
                () => AppResources.DialogErrorMessagelogin,
                () => AppResources.ButtonOk);

            return false;
        }

        private async Task NavigateToMain()
        {
            IsBusy = true;

            var mainPage = GetViewName<MainViewModel>();
            // On non-iOS platforms, the leading slash makes Prism navigate absolutely, replacing
            // the navigation stack with the main page.
            var prefix = Device.RuntimePlatform == Device.iOS ? string.Empty : "/";

            await Services.UI.NavigationService.NavigateAsync(
                $"{prefix}{mainPage}",
                new NavigationParameters { { "preventRefresh", new object() } });
        }

        private async Task NavigateToPincodeKeuze(UserAccount userAccount)
        {
            IsBusy = true;

            await Services.UI.NavigationService.NavigateAsync(
                $"NavigationPage/{GetViewName<PincodeWrapperViewModel>()}",
                new NavigationParameters { { "PincodeFlow", new PincodeAanmakenKeuze(userAccount) } });
        }

        /// <summary>
        /// Revokes the account's IAM connection, then tells the user the docent role is missing;
        /// the account is never activated or saved.
        /// </summary>
        private async Task IncorrectRolErrorHandling(UserAccount userAccount)
        {
            IsBusy = true;

            await identityAccessManagement.RevokeIamConnection(userAccount.RefreshToken)
                .DefaultLogOnException();

            await Services.UI.DialogService.DisplayAlertAsync(
                () => AppResources.DialogErrorTitleNoDocentLogin,
                () => AppResources.DialogErrorMessageNoDocentlogin,
                () => AppResources.ButtonOk);
        }
    }
}
