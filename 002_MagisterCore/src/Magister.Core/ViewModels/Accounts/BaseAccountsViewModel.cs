/*
 * Shared base for the account pages. It holds the services they need and exposes the refresh
 * flags, a pull-to-refresh command, and the last-synchronized time with its display text. It also
 * implements account selection. Choosing a logged-out account starts a login for it. Choosing a
 * signed-in account switches the application to that user, builds the flyout page for Agenda and
 * then sends ACTIVE_ACCOUNT_SELECTED. Subclasses override UseAccount to add checks before this
 * path, and override GetAccountsAsync to decide what pull-to-refresh does, since the base version
 * does nothing.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using Magister.Api.Exceptions;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Xamarin.Forms;

using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using Magister.Api.Interface;
using Magister.Api.Helper;
using DravaRel.ViewModels;
using IApplication = Magister.Api.Interface.IApplication;
using Magister.Core.Resource;
using Magister.Core.Helper;

namespace Magister.Core.ViewModels.Accounts
{
    public class BaseAccountsViewModel : Core.ViewModels.Base.BaseViewModel
    {
        protected readonly IUserAccountsProvider userAccountsProvider;
        protected readonly IAppSettings appSettings;
        protected readonly IUserContextService userContextService;
        protected readonly IMessengerService messengerService;
        protected readonly IApplication application;
        private readonly IRemoteNotificationRegistrationService remoteNotificationRegService;

        public BaseAccountsViewModel(
            IApplication application,
            IUserContextService userContextService,
            IUserAccountsProvider userAccountsProvider,
            IAppSettings appSettings,
            IRemoteNotificationRegistrationService remoteNotificationRegService,
            IMessengerService messengerService)
        {
            // Each dependency is checked here and a null throws ArgumentNullException naming it,
            // so a missing service fails when the view model is built rather than on first use.
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            this.remoteNotificationRegService = remoteNotificationRegService ?? throw new ArgumentNullException(nameof(remoteNotificationRegService));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            
            // The command calls the virtual UseAccount, so a tap reaches the subclass override.
            UseAccountCommand = new Command<AccountsViewModel>(async parameter => await UseAccount(parameter));
        }

        #region Commands

        private Command pullToRefreshCommand;

        bool isRefreshing;
        public bool IsRefreshing
        {
            get { return isRefreshing; }
            // The setter is protected, so only view models in this hierarchy change the flag,
            // while views bind to it.
            protected set
            {
                if (isRefreshing == value)
                    return;

                isRefreshing = value;
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        private bool isPulledToRefresh;
        public bool IsPulledToRefresh
        {
            get { return isPulledToRefresh; }
            set
            {
                if (isPulledToRefresh == value)
                    return;

                isPulledToRefresh = value;
                OnPropertyChanged(nameof(IsPulledToRefresh));
            }
        }

        /// <summary>
        /// Mirrors IsConnected. ConnectivityChanged raises its change notification so a bound
        /// refresh control follows the network state.
        /// </summary>
        public bool IsPulltoRefreshEnabled { get { return IsConnected; } }

        private ICommand useAccountCommand;
        public ICommand UseAccountCommand
        {
            get { return useAccountCommand; }
            private set
            {
                if (Equals(useAccountCommand, value))
                    return;

                useAccountCommand = value;
                OnPropertyChanged(nameof(UseAccountCommand));
            }
        }

        public Command PullToRefreshCommand
        {
            get
            {
                // Created on first access and reused; it awaits GetAccountsAsync, which each
                // subclass overrides.
                return pullToRefreshCommand ?? (pullToRefreshCommand = new Command(async () =>
                {
                    await GetAccountsAsync();
                }));
            }
        }

        #endregion

        #region Laatst gesynchroniseerd

        private DateTime lastSynchronized;
        public DateTime LastSynchronized
        {
            get { return this.lastSynchronized; }
            set
            {
                // Equal values return early, so no notifications are raised. On a change both
                // LastSynchronized and LastSynchronizedDisplay are announced, because the display
                // text is derived from this value.
                if (DateTime.Equals(this.lastSynchronized, value))
                    return;

                this.lastSynchronized = value;

                OnPropertyChanged(nameof(LastSynchronizedDisplay));
                OnPropertyChanged(nameof(LastSynchronized));
                RaisePropertyChanged(() => LastSynchronizedDisplay);
            }
        }

        public string LastSynchronizedDisplay
        {
            // Recomputed on every read from the current LastSynchronized.
            get { return CalendarHelper.FormatLastSynchronized(LastSynchronized); }
        }

        #endregion

        #region Initialization

        protected virtual async Task GetAccountsAsync()
        {
            // Base default that completes immediately, which leaves pull-to-refresh with no effect
            // unless a subclass overrides it.
            await Task.FromResult(0);
        }
        
        #endregion
        
        public override void ConnectivityChanged(bool isConnected)
        {
            RaisePropertyChanged(() => IsPulltoRefreshEnabled);

        }

        #region User Authentication

        protected virtual async Task UseAccount(AccountsViewModel accountsViewModel)
        {
            // accountsViewModel is dereferenced without a check here; the overrides check for null
            // before calling down.
            if (accountsViewModel.IsUitgelogd)
            {
                await GotoLogin(accountsViewModel);
            }
            else
            {
                // The busy flags wrap the user switch, and the selection message is sent only
                // after InitializeForUser has completed.
                IsBusy = true;
                IsRefreshing = true;

                await InitializeForUser(accountsViewModel);

                IsBusy = false;
                IsRefreshing = false;

                messengerService.Send(this, ACTIVE_ACCOUNT_SELECTED);
            }
        }

        protected async Task GotoLogin(AccountsViewModel accountsViewModel)
        {
            // The account is looked up by Id in the provider's list and then dereferenced, so it
            // must exist there.
            var account = GetUserAccount(accountsViewModel);
            await ServiceCallHelper.HandleProviderCallExceptions(
                AuthenticateService.Login(account.SchoolHost, new LOUserInfo(account)),
                DialogService,
                UserAccountsProvider,
                AuthenticateService,
                userContextService);
        }
        
        private async Task InitializeForUser(AccountsViewModel accountsViewModel)
        {
            var user = GetUserAccount(accountsViewModel);
            // SwitchUser receives the navigation service, the account and a callback that builds
            // the flyout page for Agenda on the object it is handed.
            await application.SwitchUser(NavigationService, user, async (that) => await that.CreateOrUpdateFlyoutPageAsync(Pages.Agenda, false));
        }

        private UserAccount GetUserAccount(AccountsViewModel accountsViewModel)
        {
            return userAccountsProvider.GetUserAccounts().FirstOrDefault(a => a.Id == accountsViewModel.Id);
        }

        /// <summary>
        /// Message key that UseAccount sends after a successful switch; subscribers match on this
        /// string.
        /// </summary>
        public static readonly string ACTIVE_ACCOUNT_SELECTED = "ActiveAccountSelected";
        
        #endregion
    }
}
