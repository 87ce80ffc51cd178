/*
 * Base class for page view models: it resolves shared services from the dependency container,
 * follows device connectivity, and exposes refresh and empty-state flags that the UI binds to.
 * Derived classes fetch data through TryApiCall, which sets those flags around the call and turns
 * each kind of exception into an ApiErrorResult. HandleApiErrorResult then shows that result as an
 * alert. OnShow and OnHide bracket a page's visible lifetime: OnShow attaches the connectivity
 * handler and re-reads the connection state, and OnHide detaches the handler. A static flag shared
 * by every instance holds back data loading while a re-login runs.
 */
namespace Magister.Core.ViewModels.Base
{
    using Helper;
    using Interfaces;
    using Magister.Api.Exceptions;
    using Magister.Api.Providers;
    using Plugin.Connectivity;
    using Plugin.Connectivity.Abstractions;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Magister.Api.Helper;
    using Magister.Api.Service.Base;
    using Magister.Api.Providers.Base;
    using Magister.Core.Services;
    using Magister.Api.Providers.Interfaces;
    using Magister.Api;
    using DravaRel.Utils.Logging;

    public abstract class ViewModel : BaseNotifyPropertyChanged
    {
        protected int refreshTimeout;
        /// <summary>
        /// Static, so it is shared by every view model: while one instance re-authenticates,
        /// TryApiCall in any instance skips its call unless the call is forced or comes from a
        /// pull-to-refresh.
        /// </summary>
        private static bool skipDataLoading;
        private string pageTitle;
        private string logTitle;
        private bool isRefreshing;
        private bool isPulledToRefresh;
        private bool noData;
        private bool isConnected;
        private bool isShowing;
        private bool wasModified;
        private bool pullToRefreshEnabled;
        private DateTime lastSynchronized;
        /// <summary>
        /// These services are resolved once in the constructor, so the container must have them
        /// registered before any view model is created.
        /// </summary>
        internal IUserContextService UserContextService;
        internal INavigationService navigationService;
        internal DravaRel.ViewModels.Services.INavigationService navigationServiceOP;
        internal IUserAccountsProvider userAccountsProvider;
        internal IAuthenticateService authenticateService;
        internal IDialogService dialogService;
        internal ILogger logger;

        /// <summary>
        /// Flags are set before connectivity is read, so the last line's IsConnected assignment
        /// raises a change notification only when the device is actually online.
        /// </summary>
        public ViewModel()
        {
            IsRefreshing = false;
            PullToRefreshEnabled = true;
            IsPulledToRefresh = false;
            IsConnected = false;
            NoData = false;

            this.UserContextService = DependencyContainer.Instance.Resolve<IUserContextService>();
            this.navigationService = DependencyContainer.Instance.Resolve<INavigationService>();
            this.navigationServiceOP = DependencyContainer.Instance.Resolve<DravaRel.ViewModels.Services.INavigationService>();
            this.userAccountsProvider = DependencyContainer.Instance.Resolve<IUserAccountsProvider>();
            this.authenticateService = DependencyContainer.Instance.Resolve<IAuthenticateService>();
            this.dialogService = DependencyContainer.Instance.Resolve<IDialogService>();
            this.logger = DependencyContainer.Instance.Resolve<ILogger>();

            // This handler stays attached until OnHide; OnShow detaches it before attaching it
            // again, so this instance never has it attached twice.
            CrossConnectivity.Current.ConnectivityChanged += CrossConnectivity_Current_ConnectivityChanged;
            IsConnected = CrossConnectivity.Current.IsConnected;
        }

        /// <summary>
        /// Run by PullToRefreshCommand; implementations normally route their calls through
        /// TryApiCall.
        /// </summary>
        public abstract Task GetDataExternalAsync();

        public abstract Task RefreshDataAsync();

        protected abstract string OriginId { get; }

        public string PageTitle
        {
            get { return this.pageTitle; }
            set
            {
                // Ordinal comparison makes setting an identical title a no-op, with no
                // PropertyChanged event.
                if (string.Equals(this.pageTitle, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.pageTitle = value;
                RaisePropertyChanged("PageTitle");
            }
        }

        public string LogTitle
        {
            get { return this.logTitle; }
            set
            {
                if (string.Equals(this.logTitle, value, StringComparison.Ordinal))
                {
                    return;
                }
                this.logTitle = value;
                RaisePropertyChanged("LogTitle");
            }
        }

        public bool IsRefreshing
        {
            get { return this.isRefreshing; }
            set
            {
                if (this.isRefreshing == value)
                {
                    return;
                }

                this.isRefreshing = value;
                // NoData is derived from IsRefreshing, so bindings must re-read it whenever this
                // flag changes.
                RaisePropertyChanged(nameof(this.NoData));
                // Each read of PullToRefreshCommand builds a new Command, so raising this
                // notification makes the binding fetch a fresh command and re-evaluate
                // CanPullToRefresh.
                RaisePropertyChanged(nameof(this.PullToRefreshCommand));
                RaisePropertyChanged("IsRefreshing");
            }
        }

        public bool IsPulledToRefresh
        {
            get { return this.isPulledToRefresh; }
            set
            {
                if (this.isPulledToRefresh == value)
                {
                    return;
                }

                this.isPulledToRefresh = value;
                RaisePropertyChanged(nameof(this.PullToRefreshCommand));
                RaisePropertyChanged("IsPulledToRefresh");
            }
        }

        public bool NoData
        {
            // The empty state is hidden while loading. For example, with noData true and
            // IsRefreshing true this returns false, and it returns true again once IsRefreshing
            // drops back to false.
            get { return !this.IsRefreshing && this.noData; }
            set
            {
                if (this.noData == value)
                {
                    return;
                }

                this.noData = value;
                RaisePropertyChanged(nameof(this.NoData));
            }
        }

        public bool IsConnected
        {
            get { return this.isConnected; }
            set
            {
                if (this.isConnected == value)
                {
                    return;
                }

                this.isConnected = value;
                RaisePropertyChanged(nameof(this.PullToRefreshCommand));
                RaisePropertyChanged(nameof(this.IsConnected));
            }
        }

        public bool IsShowing
        {
            get { return this.isShowing; }
            // Only OnShow and OnHide change this value.
            private set
            {
                if (this.isShowing == value)
                {
                    return;
                }

                this.isShowing = value;
                RaisePropertyChanged(nameof(this.IsShowing));
            }
        }

        public bool WasModified
        {
            get { return this.wasModified; }
            set
            {
                if (this.wasModified == value)
                {
                    return;
                }

                this.wasModified = value;
                RaisePropertyChanged(nameof(this.WasModified));
            }
        }

        public bool PullToRefreshEnabled
        {
            get { return this.pullToRefreshEnabled; }
            set
            {
                if (this.pullToRefreshEnabled == value)
                {
                    return;
                }

                this.pullToRefreshEnabled = value;
                RaisePropertyChanged(nameof(this.PullToRefreshCommand));
                RaisePropertyChanged(nameof(this.PullToRefreshEnabled));
            }
        }

        protected virtual bool CanPullToRefresh()
        {
            // All four conditions must hold. A pull is refused while offline, while another pull
            // is running, or while a regular refresh is running.
            return this.PullToRefreshEnabled
                && this.IsConnected
                && !this.IsPulledToRefresh
                && !this.IsRefreshing;
        }

        public virtual DateTime LastSynchronized
        {
            get
            {
                return this.lastSynchronized;
            }
            set
            {
                // DateTime.Equals compares ticks only, so two values that differ only in Kind
                // count as equal and raise no notification.
                if (DateTime.Equals(this.lastSynchronized, value))
                {
                    return;
                }
                this.lastSynchronized = value;
                // The display string is computed from this value, so it is notified first.
                RaisePropertyChanged(nameof(this.LastSynchronizedDisplay));
                RaisePropertyChanged(nameof(this.LastSynchronized));
            }
        }

        public virtual string LastSynchronizedDisplay => CalendarHelper.FormatLastSynchronized(this.LastSynchronized);

        /// <summary>
        /// The finally block clears IsPulledToRefresh even when GetDataExternalAsync throws, so the
        /// command becomes executable again.
        /// </summary>
        public Command PullToRefreshCommand => new Command(async () =>
        {
            this.IsPulledToRefresh = true;
            try
            {
                await GetDataExternalAsync();
            }
            finally
            {
                this.IsPulledToRefresh = false;
            }
        }, CanPullToRefresh);

        /// <summary>
        /// Override hook. It is called only after IsConnected has really changed, from OnShow or
        /// from the connectivity handler.
        /// </summary>
        public virtual void ConnectedChanged()
        {
        }

        public virtual void SelectedObjectChanged()
        {
            RaisePropertyChanged(nameof(this.LastSynchronizedDisplay));
        }

        /// <summary>
        /// When LogTitle is null or empty, page tracking falls back to PageTitle. The connection
        /// state is re-read because changes made while the page was hidden were not received.
        /// </summary>
        public virtual void OnShow()
        {
            var logTitle = string.IsNullOrEmpty(this.LogTitle) ? this.PageTitle : this.LogTitle;
            this.logger.TrackPage(logTitle, this.navigationServiceOP.GetNavigationUriPath(), null);
            // Detaching first keeps the handler from being attached twice, once here and once from
            // the constructor or an earlier OnShow.
            CrossConnectivity.Current.ConnectivityChanged -= CrossConnectivity_Current_ConnectivityChanged;
            CrossConnectivity.Current.ConnectivityChanged += CrossConnectivity_Current_ConnectivityChanged;
            var connected = CrossConnectivity.Current.IsConnected;
            if (this.IsConnected != connected)
            {
                this.IsConnected = connected;
                ConnectedChanged();
            }
            this.IsShowing = true;
        }

        /// <summary>
        /// Clears the empty state so it is not shown stale on the next show, detaches the
        /// connectivity handler, and then lets subclasses react through OnUserInteractionStopped.
        /// </summary>
        public virtual void OnHide()
        {
            this.NoData = false;
            CrossConnectivity.Current.ConnectivityChanged -= CrossConnectivity_Current_ConnectivityChanged;
            this.IsShowing = false;
            this.OnUserInteractionStopped();
        }

        public virtual void OnUserInteractionStopped()
        {
        }

        public virtual void Initialize(object parameter)
        {
        }

        public void LogCommand(string commandName)
        {
            this.logger.TrackEvent($"Command {commandName}", null);
        }

        public void LogEvent(string eventName)
        {
            var path = this.navigationServiceOP.GetNavigationUriPath();
            var eventAndPath = $"{eventName} {path}";
            this.logger.TrackEvent(eventAndPath, null);
        }

        /// <summary>
        /// Events that repeat the current state are ignored, so ConnectedChanged runs only on a
        /// real transition.
        /// </summary>
        private void CrossConnectivity_Current_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            if (this.IsConnected == e.IsConnected)
            {
                return;
            }

            this.IsConnected = e.IsConnected;
            ConnectedChanged();
        }

        /// <summary>
        /// Default gate for TryApiCall. It is skipped when the call is forced or comes from a pull.
        /// </summary>
        protected virtual bool CanRefresh()
        {
            return this.IsConnected && !this.IsRefreshing;
        }

        /// <summary>
        /// Only a failed result shows an alert. An empty message gets the dialog service's default
        /// alert, and any other message is shown as given.
        /// </summary>
        protected async Task HandleApiErrorResult(ApiErrorResult apiErrorResult)
        {
            if (!apiErrorResult.Succes)
            {
                if (apiErrorResult.Message == "")
                {
                    await dialogService.ShowAlertAsync();
                }
                else
                {
                    await dialogService.ShowAlertAsync(apiErrorResult.Message);
                }

            }
        }

        /// <summary>
        /// Runs call and maps the outcome to an ApiErrorResult. Succes is true when the call
        /// completed, was skipped, or failed in a way treated as harmless.
        /// </summary>
        protected async Task<ApiErrorResult> TryApiCall(Func<Task> call, bool forceExeceuteCall = false)
        {
            // A pull-to-refresh or a forced call bypasses both CanRefresh and skipDataLoading.
            var canExecuteCall = forceExeceuteCall || this.IsPulledToRefresh;

            try
            {
                // Example: offline with no pull and no force gives CanRefresh false and
                // canExecuteCall false, so call is skipped and the method returns a success
                // result.
                if ((this.CanRefresh() && !skipDataLoading) || canExecuteCall)
                {
                    // During a pull only the pull indicator shows, so IsRefreshing stays false.
                    // Because this runs inside try, the finally block always resets it.
                    this.IsRefreshing = !this.IsPulledToRefresh;

                    skipDataLoading = false;
                    await call();
                }
            }
            catch (ProviderException providerException)
            {
                // Only exceptions flagged with LogThis are reported; every ProviderException still
                // returns its own message as a failure.
                if (providerException.LogThis)
                {
                    Helpers.ReportError(providerException, nameof(providerException.Message), providerException.Message);
                }

                return new ApiErrorResult(providerException.Message, false);
            }
            catch (OngeldigeSessieException ogsx)
            {
                try
                {
                    // Holds back other instances' loads while the login below runs. The finally
                    // block clears the flag whether login succeeds or fails.
                    skipDataLoading = true;


                    if (ogsx is OngeldigeSessieInvalidRefreshTokenException)
                    {
                        // With an invalid refresh token, the stored tokens are removed before
                        // logging in again.
                        RemoveTokenFromActiveUserAccount();
                    }

                    await authenticateService.Login(UserContextService.SchoolHost, UserContextService.UserInfo);
                    // After a successful re-login the result is a success with no message, and
                    // call is not run again here.
                    return new ApiErrorResult("", true);

                }
                catch (Exception)
                {
                    // The inner exception's message is preferred, with a resource string as the
                    // fallback.
                    return new ApiErrorResult(ogsx.InnerException?.Message ?? Resource.ViewModelResourceStrings.ERROR_ACCOUNT_PROBLEEM, false);
                }
                finally
                {
                    skipDataLoading = false;
                }

            }
            catch (OnvoldoendePrivilegeException)
            {
                return new ApiErrorResult(Resource.ViewModelResourceStrings.ERROR_PRIVILEGES, false);
            }
            catch (ServiceNotConnectedException ex)
            {
                // Reported only as a warning and treated as success, so no alert follows.
                Helpers.ReportWarning(ex, nameof(ex.Message), ex.Message);
                return new ApiErrorResult("", true);
            }
            catch (Exception ex)
            {
                // Any other exception is checked for lost connectivity first. Otherwise it becomes
                // a failure with an empty message, which shows the default alert.
                if (await IsNoInternetConnectivityException(ex))
                {
                    return HandleNoInternetConnectionException(ex);
                }

                return new ApiErrorResult("", false);
            }
            finally
            {
                // Both flags are cleared on every path, and the sync display is refreshed because
                // a completed call may have updated LastSynchronized.
                this.IsRefreshing = false;
                this.IsPulledToRefresh = false;

                RaisePropertyChanged(nameof(this.LastSynchronizedDisplay));
            }
            return new ApiErrorResult("", true);
        }

        private async Task<bool> IsNoInternetConnectivityException(Exception ex)
        {
            var containsNoInternetExceptionMessage = false;

            if(ex != null) {
                // Matches the exception message case-insensitively by lowering it first.
                containsNoInternetExceptionMessage = ex.Message.ToLower().Contains("unable to resolve host");
            }

            // The network probe runs only when the message did not already show a host-resolution
            // failure.
            return containsNoInternetExceptionMessage || !await HasInternetConnection();
        }

        private async Task<bool> HasInternetConnection()
        {
            // Probes a fixed host on port 443 and waits up to 5000 ms. An unreachable host counts
            // as no internet.
            return await CrossConnectivity.Current.IsRemoteReachable("accounts.example", 443, 5000);
        }

        private ApiErrorResult HandleNoInternetConnectionException(Exception ex)
        {
            if (ex != null)
            {
                // A null exception is not reported, but a failure result is still returned.
                Helpers.ReportWarning(ex, "UnknownHostException", ex.Message);
            }
            return new ApiErrorResult("Er is geen internetverbinding.", false);
        }

        private void RemoveTokenFromActiveUserAccount()
        {
            // Does nothing when there is no active account.
            var userAccounts = this.userAccountsProvider.GetActiveUserAccount();

            if (userAccounts != null)
            {
                this.userAccountsProvider.RemoveTokensFromAccounts(userAccounts);
            }
        }
    }
}
