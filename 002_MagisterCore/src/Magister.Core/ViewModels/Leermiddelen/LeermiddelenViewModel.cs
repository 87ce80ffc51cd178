/*
 * Lists learning materials for the current pupil or child, sorted by subject and then title, and
 * opens a selected item in the external browser. Initialize shows the cached list. InitializeAsync
 * fetches from the service only when connected and when the list is empty or its oldest entry is
 * at least five minutes old; pull-to-refresh fetches from the service whenever connected. A
 * dismissible notice about publisher logins shows while the setting is on and the list is not
 * empty. IsRefreshing is set only for refreshes that were not started by a pull.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Leermiddelen
{
    public class LeermiddelenViewModel : BaseViewModel, IInitializable
    {
        /// <summary>
        /// Minutes after the oldest item's sync time before an automatic refresh becomes due.
        /// </summary>
        private const int REFRESH_TIMEOUT = 5;

        private readonly ILeermiddelenProvider leermiddelenProvider;
        private readonly IUserContextService userContextService;
        private readonly IAppSettings appSettings;
        private readonly IBrowser browser;

        private bool isPulledToRefresh;
        private bool isRefreshing;

        public LeermiddelenViewModel(ILeermiddelenProvider leermiddelenProvider, IUserContextService userContextService, IAppSettings appSettings, IBrowser browser)
        {
            this.leermiddelenProvider = leermiddelenProvider ?? throw new ArgumentNullException(nameof(leermiddelenProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.appSettings = appSettings ?? throw new ArgumentNullException(nameof(appSettings));
            this.browser = browser ?? throw new ArgumentNullException(nameof(browser));

            PageTitle = "Leermiddelen";
            Leermiddelen = new MagisterObservableCollection<Leermiddel>();

            // The command is enabled only while connected and not already refreshing.
            PullToRefreshCommand = new Command(async () =>
            {
                try
                {
                    await Synchronize();
                }
                finally
                {
                    // Runs in finally, so the pull state is reset and CanExecute re-evaluated even
                    // when Synchronize throws.
                    IsPulledToRefresh = false;
                    PullToRefreshCommand.ChangeCanExecute();
                }
            }, () => IsConnected && !IsRefreshing);

            SelectLeermiddelCommand = new Command<Leermiddel>(async leermiddel => await OpenLeermiddel(leermiddel));

            HideLeermiddelenWarningCommand = new Command(() =>
            {
                // Turns the setting off and announces ShowLeermiddelenWarning, which is computed
                // from it.
                this.appSettings.LeermiddelLoginWarning = false;
                OnPropertyChanged(nameof(ShowLeermiddelenWarning));
            });
        }

        public MagisterObservableCollection<Leermiddel> Leermiddelen { get; }

        public Command PullToRefreshCommand { get; }

        public Command<Leermiddel> SelectLeermiddelCommand { get; }

        public Command HideLeermiddelenWarningCommand { get; }

        public bool ShowLeermiddelenWarning => appSettings.LeermiddelLoginWarning && Leermiddelen.Any();

        public string LeermiddelenLoginWarning => "Bij het openen van een leermiddel kan de uitgever vragen om in te loggen.";

        /// <summary>
        /// False while refreshing, so an empty list during loading does not count as having no
        /// data.
        /// </summary>
        public bool NoData => !IsRefreshing && !Leermiddelen.Any();

        public bool IsPulledToRefresh
        {
            get => isPulledToRefresh;
            set
            {
                if (isPulledToRefresh == value)
                {
                    return;
                }

                isPulledToRefresh = value;
                OnPropertyChanged(nameof(IsPulledToRefresh));
            }
        }

        public bool IsRefreshing
        {
            get => isRefreshing;
            private set
            {
                if (isRefreshing == value)
                {
                    return;
                }

                isRefreshing = value;
                // NoData is computed from this flag, so it is announced as well.
                OnPropertyChanged(nameof(NoData));
                OnPropertyChanged(nameof(IsRefreshing));
            }
        }

        /// <summary>
        /// Uses the oldest sync time among the items. With no items, it uses the current time while
        /// connected and DateTime.MinValue while offline.
        /// </summary>
        public DateTime LastSynchronized => Leermiddelen.Any()
            ? Leermiddelen.Min(item => item.LastSynchronized)
            : (IsConnected ? DateTime.Now : DateTime.MinValue);

        public string LastSynchronizedDisplay => CalendarHelper.FormatLastSynchronized(LastSynchronized);

        public override void Initialize(object parameter)
        {
            FillCollection(leermiddelenProvider.GetLeermiddelenFromCache());
        }

        public override async Task InitializeAsync(object parameter)
        {
            if (ShouldRefresh())
            {
                await Synchronize();
            }
        }

        public override void ConnectivityChanged(bool isConnected)
        {
            // Connectivity is part of the pull command's CanExecute, so it is re-evaluated on
            // every change.
            PullToRefreshCommand.ChangeCanExecute();
        }

        private async Task Synchronize()
        {
            if (!IsConnected)
            {
                return;
            }

            // True only for a refresh that a pull did not start; after a pull it stays false.
            IsRefreshing = !IsPulledToRefresh;
            try
            {
                // If the helper returns null, FillCollection leaves the current list unchanged.
                var leermiddelen = await ServiceCallHelper.HandleProviderCallExceptions(leermiddelenProvider.GetLeermiddelenAsync(userContextService.HuidigKindPersoonId), DialogService, UserAccountsProvider, AuthenticateService, userContextService, null);
                FillCollection(leermiddelen);
            }
            finally
            {
                // Reset in finally so that a failed fetch does not leave the page in the
                // refreshing state.
                IsRefreshing = false;
            }
        }

        private void FillCollection(List<Leermiddel> leermiddelen)
        {
            if (leermiddelen == null)
            {
                return;
            }

            // Replaces the whole collection in one call, ordered by Vak and then Titel; the
            // properties computed from it are announced afterwards.
            Leermiddelen.ReplaceRange(leermiddelen.OrderBy(l => l.Vak).ThenBy(l => l.Titel));
            OnPropertyChanged(nameof(NoData));
            OnPropertyChanged(nameof(ShowLeermiddelenWarning));
            OnPropertyChanged(nameof(LastSynchronizedDisplay));
        }

        private bool ShouldRefresh()
        {
            if (!IsConnected)
            {
                return false;
            }

            // If the oldest item was synced at 10:00, a refresh is due from 10:05 on; an empty
            // list always refreshes when connected.
            return !Leermiddelen.Any() || Leermiddelen.Min(l => l.LastSynchronized).AddMinutes(REFRESH_TIMEOUT) <= DateTime.Now;
        }

        private async Task OpenLeermiddel(Leermiddel leermiddel)
        {
            // Null items and items without a link are ignored.
            if (leermiddel == null || string.IsNullOrEmpty(leermiddel.Link))
            {
                return;
            }

            // The stored link is first resolved through the provider, and only a non-null result
            // is opened, in an external browser.
            var uri = await ServiceCallHelper.HandleProviderCallExceptions(leermiddelenProvider.GetRedirectUrlAsync(leermiddel.Link), DialogService, UserAccountsProvider, AuthenticateService, userContextService, null);
            if (uri != null)
            {
                await browser.OpenAsync(uri, BrowserLaunchMode.External);
            }
        }
    }
}
