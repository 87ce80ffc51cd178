/*
 * Shared base for view models. It holds service properties that Unity fills by property injection,
 * a connectivity source resolved in the constructor, page-title and busy state, and page and event
 * logging through the injected logger. The constructor subscribes to connectivity changes, and
 * each change re-raises IsConnected and then calls the overridable ConnectivityChanged hook.
 * CleanUp removes that subscription and disposes everything collected in Subscriptions, so it is
 * the counterpart of construction. CopyInjectedDependencies lets a view model built outside the
 * container take over a parent's injected services.
 */
namespace Magister.Core.ViewModels.Base
{
    using System.Reactive.Disposables;
    using System.Threading.Tasks;
    using Interfaces;
    using Plugin.Connectivity.Abstractions;
    using Unity;
    using DravaRel.Utils;
    using DravaRel.Utils.Logging;

    public class BaseViewModel : ExtendedBindableObject, IInitializable
    {
        private IDialogService dialogService;
        private INavigationService navigationService;
        private DravaRel.ViewModels.Services.INavigationService navigationServiceOP;
        private IConnectivity connectivity;
        private ILogger logger;
        private IAuthenticateService authenticateService;
        private Api.Providers.Interfaces.IUserAccountsProvider userAccountsProvider;

        private string pageTitle;
        private string logTitle;
        private bool isCleanedUp;
        private bool _isBusy;

        /// <summary>
        /// CleanUp empties this through Clear, which disposes each member and removes it but leaves
        /// the collection usable.
        /// </summary>
        internal CompositeDisposable Subscriptions { get; } = new CompositeDisposable();

        /// <summary>
        /// [Dependency] makes Unity assign this after construction when the view model is resolved
        /// from the container. The setter raises a change only for a different instance, and the
        /// other [Dependency] properties below follow the same pattern.
        /// </summary>
        [Dependency]
        internal IDialogService DialogService
        {
            get => this.dialogService;

            set
            {
                if (Equals(this.dialogService, value))
                {
                    return;
                }

                this.dialogService = value;
                this.OnPropertyChanged(nameof(this.DialogService));
            }
        }

        [Dependency]
        internal INavigationService NavigationService
        {
            get => this.navigationService;

            set
            {
                if (Equals(this.navigationService, value))
                {
                    return;
                }

                this.navigationService = value;
                this.OnPropertyChanged(nameof(this.NavigationService));
            }
        }

        [Dependency]
        internal DravaRel.ViewModels.Services.INavigationService NavigationServiceOP
        {
            get => this.navigationServiceOP;

            set
            {
                if (Equals(this.navigationServiceOP, value))
                {
                    return;
                }

                this.navigationServiceOP = value;
                this.OnPropertyChanged(nameof(this.NavigationServiceOP));
            }
        }

        /// <summary>
        /// Not marked [Dependency], because the constructor resolves it itself. Changing it raises
        /// IsConnected first, since IsConnected reads through this instance.
        /// </summary>
        internal IConnectivity Connectivity
        {
            get => this.connectivity;

            set
            {
                if (Equals(this.connectivity, value))
                {
                    return;
                }

                this.connectivity = value;
                this.OnPropertyChanged(nameof(this.IsConnected));
                this.OnPropertyChanged(nameof(this.Connectivity));
            }
        }

        [Dependency]
        internal ILogger Logger
        {
            get => this.logger;

            set
            {
                if (Equals(this.logger, value))
                {
                    return;
                }

                this.logger = value;
                this.OnPropertyChanged(nameof(this.Logger));
            }
        }

        [Dependency]
        internal IAuthenticateService AuthenticateService
        {
            get => this.authenticateService;

            set
            {
                if (Equals(this.authenticateService, value))
                {
                    return;
                }

                this.authenticateService = value;
                this.OnPropertyChanged(nameof(this.AuthenticateService));
            }
        }

        [Dependency]
        internal Api.Providers.Interfaces.IUserAccountsProvider UserAccountsProvider
        {
            get => this.userAccountsProvider;

            set
            {
                if (Equals(this.userAccountsProvider, value))
                {
                    return;
                }

                this.userAccountsProvider = value;
                this.OnPropertyChanged(nameof(this.UserAccountsProvider));
            }
        }

        public BaseViewModel()
        {
            // The subscription exists from construction on, before any injected property is set,
            // and only CleanUp removes it again.
            this.Connectivity = Api.DependencyContainer.Instance.Resolve<IConnectivity>();
            this.Connectivity.ConnectivityChanged += this.Connectivity_ConnectivityChanged;
        }

        public string PageTitle
        {
            get { return this.pageTitle; }
            set
            {
                if (string.Equals(this.pageTitle, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.pageTitle = value;
                this.OnPropertyChanged(nameof(this.PageTitle));
            }
        }

        public string LogTitle
        {
            get { return this.logTitle; }
            set
            {
                if (string.Equals(this.logTitle, value, System.StringComparison.Ordinal))
                {
                    return;
                }
                this.logTitle = value;
                this.OnPropertyChanged(nameof(this.LogTitle));
            }
        }

        public bool IsCleanedUp
        {
            get => this.isCleanedUp;

            private set
            {
                if (this.isCleanedUp == value)
                {
                    return;
                }

                this.isCleanedUp = value;
                this.OnPropertyChanged(nameof(this.IsCleanedUp));
            }
        }

        public virtual bool IsBusy
        {
            get { return this._isBusy; }
            set
            {
                // The early return skips SetProperty, which makes the same equality check.
                // SetProperty raises the change under the name IsBusy through CallerMemberName.
                if (this._isBusy == value)
                {
                    return;
                }

                SetProperty(ref this._isBusy, value);
            }
        }

        /// <summary>
        /// Read live from the connectivity source each time, with no cached field.
        /// </summary>
        public bool IsConnected => this.Connectivity.IsConnected;

        public virtual Task OnAppearing()
        {
            // Logger and NavigationServiceOP must already be injected or copied from a parent. The
            // page is tracked under LogTitle when one is set and under PageTitle otherwise.
            this.Logger.TrackPage(string.IsNullOrEmpty(this.LogTitle) ? this.PageTitle : this.LogTitle, this.NavigationServiceOP.GetNavigationUriPath(), null);
            // Returns a task that has already completed; overrides can do real asynchronous work.
            return Task.FromResult(0);
        }

        public virtual Task OnDisappearing()
        {
            return Task.FromResult(0);
        }

        /// <summary>
        /// Initialize and InitializeAsync are the IInitializable hooks, empty here, and
        /// InitializeAsync completes at once.
        /// </summary>
        public virtual Task InitializeAsync(object parameter)
        {
            return Task.FromResult(false);
        }

        public virtual void Initialize(object parameter)
        {
        }

        public void LogPageEvent(string eventName, string typeName)
        {
            // Example: ("Tap", "Home") tracks the event "Tap Home".
            var eventAndPageType = $"{eventName} {typeName}";
            this.Logger.TrackEvent(eventAndPageType, null);
        }

        public void LogCommand(string eventName)
        {
            this.Logger.TrackEvent($"Command {eventName}", null);
        }

        public void LogDialogResult(string dialogResult)
        {
            this.Logger.TrackEvent($"DialogResult {dialogResult}", null);
        }

        public virtual void ConnectivityChanged(bool isConnected)
        {
        }

        public virtual void CleanUp()
        {
            // Detaching the handler stops the connectivity source from calling into this view
            // model after cleanup.
            this.Connectivity.ConnectivityChanged -= this.Connectivity_ConnectivityChanged;
            this.IsCleanedUp = true;
            this.Subscriptions.Clear();
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Bindings are told to re-read IsConnected, and then subclasses react to the new state
            // through ConnectivityChanged.
            this.RaisePropertyChanged(() => this.IsConnected);
            this.ConnectivityChanged(e.IsConnected);
        }

        /// <summary>
        /// Copies the six injected services from parent. Connectivity is not copied, because each
        /// instance resolves its own in the constructor.
        /// </summary>
        internal void CopyInjectedDependencies(BaseViewModel parent)
        {
            this.NavigationService = parent.NavigationService;
            this.NavigationServiceOP = parent.NavigationServiceOP;
            this.DialogService = parent.DialogService;
            this.Logger = parent.Logger;
            this.UserAccountsProvider = parent.UserAccountsProvider;
            this.AuthenticateService = parent.AuthenticateService;
        }
    }
}
