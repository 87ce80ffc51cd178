/*
 * Lists the onderdelen of one studiewijzer, sorted by Volgnummer, and opens a tapped onderdeel in
 * its detail page. Initialize fills the list straight from the provider's cache without waiting on
 * the network. InitializeAsync reloads from the Online source when the list is empty or its oldest
 * item was synchronized at least REFRESH_TIMEOUT minutes ago. Pull-to-refresh forces an online
 * reload whenever connected, and TimeOut messages from StudiewijzersProvider swap single items in
 * place. The messenger subscription made in the constructor lasts until UnhookEvents is called.
 */
using Acr.UserDialogs;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using Magister.Core.ObservableCollection;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Magister.Api.Enum;

namespace Magister.Core.ViewModels
{
    public class StudiewijzerOnderdelenViewModel : BaseViewModel, IInitializable
    {
        private readonly IStudiewijzersProvider studiewijzerProvider;
        private readonly IMessengerService messengerService;
        private readonly IUserContextService userContextService;

        private Command pullToRefreshCommand;
        public Command PullToRefreshCommand => pullToRefreshCommand;

        private const int REFRESH_TIMEOUT = 5;

        private int studiewijzerIdField;
        public int studiewijzerId
        {
            get
            {
                return studiewijzerIdField;
            }

            private set
            {
                if (studiewijzerIdField != value)
                {
                    studiewijzerIdField = value;
                    // The NavigateToOnderdeelCommand getter builds a new command on each read, so
                    // raising its name makes bindings pick up a fresh instance.
                    OnPropertyChanged(nameof(NavigateToOnderdeelCommand));
                    OnPropertyChanged(nameof(studiewijzerId));
                }
            }
        }

        /// <summary>
        /// While this is true, CanPullToRefresh returns false; the pull-to-refresh command clears
        /// it in its finally block.
        /// </summary>
        private bool isPulledToRefreshField;
        public bool IsPulledToRefresh
        {
            get
            {
                return isPulledToRefreshField;
            }

            set
            {
                if (isPulledToRefreshField != value)
                {
                    isPulledToRefreshField = value;
                    OnPropertyChanged(nameof(IsPulledToRefresh));
                }
            }
        }

        /// <summary>
        /// Created once in the constructor and afterwards refilled in place with ReplaceRange, so
        /// this setter only raises its notification at construction.
        /// </summary>
        private MagisterObservableCollection<StudiewijzerOnderdeel> studiewijzerOnderdelenField;
        public MagisterObservableCollection<StudiewijzerOnderdeel> StudiewijzerOnderdelen
        {
            get
            {
                return studiewijzerOnderdelenField;
            }

            set
            {
                if (!Equals(StudiewijzerOnderdelen, value))
                {
                    studiewijzerOnderdelenField = value;
                    OnPropertyChanged(nameof(StudiewijzerOnderdelen));
                }
            }
        }

        #region Commands

        /// <summary>
        /// The parameter is the tapped onderdeel. Navigation is started without being awaited, and
        /// IsNieuw and IsGewijzigd are cleared right away. The (studiewijzerId, Id) tuple is
        /// exactly what StudiewijzerOnderdeelViewModel.InitializeAsync unpacks.
        /// </summary>
        public Command NavigateToOnderdeelCommand => new Command<StudiewijzerOnderdeel>((StudiewijzerOnderdeel onderdeel) =>
        {
            _ = NavigationService.NavigateToPageAsync(Pages.StudiewijzerOnderdeel, (studiewijzerId, onderdeel.Id));
            onderdeel.IsNieuw = false;
            onderdeel.IsGewijzigd = false;
        });

        #endregion Commands

        public StudiewijzerOnderdelenViewModel(IStudiewijzersProvider studiewijzerProvider, IUserContextService userContextService, IMessengerService messengerService)
        {
            PageTitle = Core.Resource.ViewResourceStrings.ONDERDELEN;

            // Null dependencies fail at construction with ArgumentNullException instead of failing
            // later during a refresh.
            this.studiewijzerProvider = studiewijzerProvider ?? throw new ArgumentNullException(nameof(studiewijzerProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            StudiewijzerOnderdelen = new MagisterObservableCollection<StudiewijzerOnderdeel>();

            // TimeOut messages carrying a StudiewijzerOnderdeel go to MessageArrived. The
            // subscription is keyed on this instance and the message name, and UnhookEvents has to
            // repeat both to remove it.
            messengerService.Subscribe<StudiewijzersProvider, StudiewijzerOnderdeel>(this, Api.Enum.MessageType.TimeOut.ToString(), MessageArrived);

            // The finally block runs when offline and also when the fetch throws, so
            // IsPulledToRefresh and IsBusy are reset and ChangeCanExecute lets the command become
            // enabled again.
            pullToRefreshCommand = new Command(async () =>
            {
                try
                {
                    if (IsConnected)
                    {
                        await GetDataExternalAsync();
                    }
                }
                finally
                {
                    IsPulledToRefresh = false;
                    IsBusy = false;
                    PullToRefreshCommand?.ChangeCanExecute();
                }
            }, CanPullToRefresh);
        }

        public void UnhookEvents()
        {
            messengerService.Unsubscribe<StudiewijzersProvider, StudiewijzerOnderdeel>(this, Api.Enum.MessageType.TimeOut.ToString());
        }

        /// <summary>
        /// The parameter must be a boxed int holding the studiewijzer id; it is set before the
        /// refresh because the fetch reads it.
        /// </summary>
        public override async Task InitializeAsync(object parameter)
        {
            studiewijzerId = (int)parameter;
            await RefreshDataAsync();
        }

        /// <summary>
        /// Uses only cached data and awaits nothing, so the list has content before any network
        /// call.
        /// </summary>
        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);
            studiewijzerId = (int)parameter;

            // Direct wat data projecteren voor een soepele initiele load.
            System.Collections.Generic.List<StudiewijzerOnderdeel> onderdelen = studiewijzerProvider.GetStudiewijzerOnderdelenFromCache(studiewijzerId);
            FillCollection(onderdelen);
        }

        public async Task RefreshDataAsync()
        {
            try
            {
                if (ShouldRefresh())
                {
                    await GetDataExternalAsync();
                }
            }
            catch (Api.Providers.Base.ProviderException provEx)
            {
                await DialogService.ShowAlertAsync(provEx.Message);
            }
            catch (Exception)
            {
                await DialogService.ShowAlertAsync(Strings.ERR_NOG_ONBEKEND);
            }
        }

        /// <summary>
        /// Fetches from the Online source through ServiceCallHelper.HandleProviderCallExceptions,
        /// which is given the dialog, account, authentication and user-context services.
        /// Pull-to-refresh calls this directly, so that path skips ShouldRefresh.
        /// </summary>
        public async Task GetDataExternalAsync()
        {
            System.Collections.Generic.List<StudiewijzerOnderdeel> onderdelen = await ServiceCallHelper.HandleProviderCallExceptions(studiewijzerProvider.GetStudiewijzerOnderdelenAsync(userContextService.HuidigKindPersoonId, studiewijzerId, Source.Online), DialogService, UserAccountsProvider, AuthenticateService, userContextService);
            FillCollection(onderdelen);
        }

        /// <summary>
        /// A null or empty list leaves the current items untouched, so an empty answer never clears
        /// what the cache showed. Otherwise the whole collection is replaced, sorted by Volgnummer
        /// in ascending order.
        /// </summary>
        private void FillCollection(System.Collections.Generic.List<StudiewijzerOnderdeel> onderdelen)
        {
            if (onderdelen != null && onderdelen.Count() > 0)
            {
                StudiewijzerOnderdelen.ReplaceRange(onderdelen.OrderBy(swo => swo.Volgnummer));
            }
        }

        /// <summary>
        /// Replaces the item whose Id equals the message's Id with the received object.
        /// </summary>
        private void MessageArrived(StudiewijzersProvider sender, StudiewijzerOnderdeel args)
        {
            StudiewijzerOnderdelen.ReplaceObjectByFunc(item => item.Id == args.Id, args);
        }

        private bool CanPullToRefresh()
        {
            return IsConnected && !IsPulledToRefresh && !IsBusy;
        }

        /// <summary>
        /// Offline always gives false, and an empty list gives true when connected. Example with
        /// REFRESH_TIMEOUT 5: an oldest LastSynchronized of 10:00 gives 10:05, so at 10:04 nothing
        /// is fetched and from 10:05 on it is. The comparison uses local time from DateTime.Now.
        /// </summary>
        private bool ShouldRefresh()
        {
            if (!IsConnected)
            {
                return false;
            }

            if (StudiewijzerOnderdelen.Count == 0)
            {
                return true;
            }

            return StudiewijzerOnderdelen.Min(min => min.LastSynchronized).AddMinutes(REFRESH_TIMEOUT) <= DateTime.Now;
        }
    }
}
