/*
 * Backs the LaatsteCijfers page by showing the provider's cached data for the current account and
 * refreshing it through provider synchronization. Initialize loads the cache synchronously, and
 * InitializeAsync then decides whether to synchronize. Results do not come back from Synchronize
 * itself but through the messenger: the started message sets IsBusy, and the cache-updated message
 * rereads the cache and rebuilds Collection via UpdateUiProperties. The refresh command's
 * CanExecute depends on connectivity, IsBusy and IsPulledToRefresh, so every change to those is
 * followed by ChangeCanExecute. CleanUp removes the subscriptions and calls ZetCijfersGelezen.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.Mapper;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using DravaRel.Models;
using DravaRel.ViewModels;
using Plugin.Connectivity;
using Plugin.Connectivity.Abstractions;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class LaatsteCijfersViewModel : BaseViewModel
    {
        private readonly ILaatsteCijferProvider laatsteCijferProvider;
        private readonly IUserContextService userContextService;
        private readonly IMessengerService messengerService;

        /// <summary>
        /// Feeds both LastSynchronizedDisplay and the one-day staleness check in InitializeAsync.
        /// </summary>
        private DateTime lastSynchronized;

        public DateTime LastSynchronized
        {
            get => lastSynchronized;
            set
            {
                if (DateTime.Equals(lastSynchronized,value)) return;
                SetProperty(ref lastSynchronized, value);
                // LastSynchronizedDisplay is computed from this value, so its change has to be
                // announced as well, or the bound text would stay stale.
                RaisePropertyChanged(() => LastSynchronizedDisplay);
                OnPropertyChanged(nameof(LastSynchronizedDisplay));
            }
        }

        public string LastSynchronizedDisplay => CalendarHelper.FormatLastSynchronized(LastSynchronized);
        /// <summary>
        /// The constructor sets this to true directly, and only UpdateUiProperties clears it, when
        /// the cached result has items.
        /// </summary>
        private bool noData;

        public bool NoData
        {
            get => noData;
            set
            {
                if (noData == value) return;
                SetProperty(ref noData, value);
            }
        }

        private MagisterObservableCollection<LaatsteCijferDetailViewModel> laatsteCijfersDetails;

        /// <summary>
        /// The constructor creates this once, and UpdateUiProperties then fills it in place with
        /// Clear and ReplaceRange, so bindings keep the same instance.
        /// </summary>
        public MagisterObservableCollection<LaatsteCijferDetailViewModel> Collection
        {
            get => laatsteCijfersDetails;
            set
            {
                if (Equals(Collection, value)) return;
                laatsteCijfersDetails = value;
                OnPropertyChanged();
            }
        }

        private bool isVoStructuur;

        public bool IsVoStructuur
        {
            get => isVoStructuur;
            set
            {
                if (isVoStructuur == value) return;
                SetProperty(ref isVoStructuur, value);
            }
        }

        private bool isPulledToRefresh;

        public bool IsPulledToRefresh
        {
            get => isPulledToRefresh;
            set
            {
                if (isPulledToRefresh == value)
                    return;
                isPulledToRefresh = value;
                OnPropertyChanged();
            }
        }

        private Command pullToRefreshCommand;

        public Command PullToRefreshCommand => pullToRefreshCommand;

        /// <summary>
        /// A new Command is built on every read of this property.
        /// </summary>
        public Command NavigateToCijfersOverzicht =>
            new Command(async () => await NavigationService.NavigateToPageAsync(Pages.CijferOverzicht));

        public LaatsteCijfersViewModel(ILaatsteCijferProvider laatsteCijferProvider,
            IUserContextService userContextService, IMessengerService messengerService)
        {
            this.laatsteCijferProvider = laatsteCijferProvider ??
                                         throw new ArgumentNullException(nameof(laatsteCijferProvider));
            this.userContextService = userContextService ??
                                      throw new ArgumentNullException(nameof(userContextService));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            PageTitle = "Laatste cijfers";
            Collection = new MagisterObservableCollection<LaatsteCijferDetailViewModel>();
            noData = true;
            // The event keeps a reference to this instance until CleanUp detaches the handler.
            Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;

            messengerService.Subscribe<LaatsteCijferProvider>(this, LaatsteCijferProvider.MESSAGE_STARTED_SYNCHRONIZING,
                HandleStartingSynchronize);
            messengerService.Subscribe<LaatsteCijferProvider, bool>(this,
                LaatsteCijferProvider.MESSAGE_CACHE_UPDATED, HandleEndSynchronizingMessage);

            // The finally block resets both flags and re-evaluates CanExecute even if Synchronize
            // throws or is skipped while offline, so the command cannot stay disabled.
            pullToRefreshCommand = new Command(async () =>
            {
                try
                {
                    if (IsConnected)
                        await Synchronize();
                }
                finally
                {
                    IsPulledToRefresh = false;
                    IsBusy = false;
                    PullToRefreshCommand?.ChangeCanExecute();
                }
            }, CanPullToRefresh);
        }

        /// <summary>
        /// Shows cached data straight away, before any network call.
        /// </summary>
        public override void Initialize(object parameter)
        {
            var items = laatsteCijferProvider.GetCached(userContextService.AccountId);
            UpdateUiProperties(items);
        }

        public override async Task InitializeAsync(object parameter)
        {
            // A null parameter converts to false, meaning no forced fetch.
            var forceDataFetch = Convert.ToBoolean(parameter);
            // When cached items are present and no fetch is forced, the list stays visible for
            // 2000 ms before a sync may start.
            if (Collection.Any() && !forceDataFetch) {
                await Task.Delay(2000);
            }
            // && binds tighter than ||, so a forced fetch synchronizes even offline; when
            // connected, a last sync 30 hours ago or an empty list triggers a sync, but a sync 2
            // hours ago with items does not.
            if (IsConnected && (HasPassed1Day(LastSynchronized) || !Collection.Any()) || forceDataFetch
            )
                await Synchronize();
        }

        public override void CleanUp()
        {
            Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;

            messengerService.Unsubscribe<LaatsteCijferProvider>(this, LaatsteCijferProvider.MESSAGE_STARTED_SYNCHRONIZING);
            messengerService.Unsubscribe<LaatsteCijferProvider>(this, LaatsteCijferProvider.MESSAGE_CACHE_UPDATED);
            // Runs after the unsubscriptions and before base.CleanUp.
            laatsteCijferProvider.ZetCijfersGelezen();
            base.CleanUp();
        }

        private void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            PullToRefreshCommand?.ChangeCanExecute();
        }

        /// <summary>
        /// Setting IsBusy makes CanPullToRefresh false while the provider works.
        /// </summary>
        private void HandleStartingSynchronize(ILaatsteCijferProvider sender)
        {
            IsBusy = true;
            RaisePropertyChanged(() => PullToRefreshCommand);
        }

        /// <summary>
        /// Rereads the cache whether or not cacheHasChanged is set, then clears IsBusy so refresh
        /// becomes possible again.
        /// </summary>
        private void HandleEndSynchronizingMessage(ILaatsteCijferProvider sender, bool cacheHasChanged)
        {
            var laatsteCijfers = laatsteCijferProvider.GetCached(userContextService.AccountId);
            UpdateUiProperties(laatsteCijfers);
            IsBusy = false;
            PullToRefreshCommand?.ChangeCanExecute();
        }

        private bool CanPullToRefresh()
        {
            // Refresh is allowed only when connected, not already pulling, and not busy.
            return IsConnected && !IsPulledToRefresh && !IsBusy;
        }

        /// <summary>
        /// A null result empties the list and sets NoData. Otherwise IsVoStructuur is derived from
        /// a non-empty VoortgangscijfersHref before mapping, because each mapped item receives it.
        /// Items are ordered newest IngevoerdOp first, so an entry entered today precedes one
        /// entered yesterday.
        /// </summary>
        private void UpdateUiProperties(LaatsteCijfers result)
        {
            if (result == null)
            {
                NoData = true;
                Collection.Clear();
                return;
            }

            NoData = !result.Items.Any();
            LastSynchronized = result.LastSynchronized;
            IsVoStructuur = !string.IsNullOrEmpty(result.VoortgangscijfersHref);
            var items = result.Items.OrderByDescending(c => c.IngevoerdOp)
                .Select(c => ViewModelMapper.ToViewModel(c, IsVoStructuur));
            Collection.ReplaceRange(items);
        }

        /// <summary>
        /// Starts the provider sync for the current child and account and awaits
        /// ServiceCallHelper.HandleProviderCallExceptions with the dialog, account and
        /// authentication services; the UI itself is updated only by the messenger handlers.
        /// </summary>
        private async Task Synchronize()
        {
            var response = laatsteCijferProvider.Synchronize(userContextService.HuidigKindPersoonId,
                userContextService.AccountId);

            await ServiceCallHelper.HandleProviderCallExceptions(response,
                DialogService, UserAccountsProvider,
                AuthenticateService, userContextService);
        }

        /// <summary>
        /// Compares LastSynchronized plus one day with local DateTime.Now. For example, a sync at
        /// 09:00 yesterday gives true after 09:00 today, and DateTime.MinValue, which means never
        /// synchronized, always gives true.
        /// </summary>
        private bool HasPassed1Day(DateTime last)
        {
            return LastSynchronized.AddDays(1) < DateTime.Now;
        }
    }
}
