/*
 * Lists every studiewijzer for the user context's HuidigKindPersoonId, sorted by Titel, and opens
 * the onderdelen page of a tapped one. Initialize shows cached data at once. InitializeAsync sets
 * the page title and synchronizes online when the list is empty or its oldest entry is at least
 * REFFRESH_TIMEOUT minutes old. Pull-to-refresh synchronizes whenever connected, and TimeOut
 * messages from StudiewijzersProvider replace single items. NoData, LastSynchronized and
 * LastSynchronizedDisplay are derived from the collection and announced again after each fill.
 */
using Acr.UserDialogs;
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
using Magister.Api.Interface;
using Magister.Api.Enum;

namespace Magister.Core.ViewModels
{
    public class StudiewijzersViewModel : BaseViewModel, IInitializable
    {
        private readonly IStudiewijzersProvider studiewijzerProvider;
        private readonly IUserContextService userContextService;
        private readonly IMessengerService messengerService;

        private const int REFFRESH_TIMEOUT = 5;

        private Command navigateToOnderdelenCommand;
        public Command NavigateToOnderdelenCommand => navigateToOnderdelenCommand;

        private Command pullToRefreshCommand;
        public Command PullToRefreshCommand => pullToRefreshCommand;

        private MagisterObservableCollection<Studiewijzer> studiewijzersField;
        /// <summary>
        /// After the constructor the collection is refilled in place with ReplaceRange, so these
        /// extra notifications come from this setter only at construction; FillCollection raises
        /// NoData and LastSynchronizedDisplay itself.
        /// </summary>
        public MagisterObservableCollection<Studiewijzer> Studiewijzers
        {
            get
            {
                return studiewijzersField;
            }

            set
            {
                if (!Equals(Studiewijzers, value))
                {
                    studiewijzersField = value;
                    OnPropertyChanged(nameof(NoData));
                    OnPropertyChanged(nameof(LastSynchronized));
                    OnPropertyChanged(nameof(LastSynchronizedDisplay));
                    OnPropertyChanged(nameof(Studiewijzers));
                }
            }
        }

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
        /// It is computed on each read, so bindings see a new value only when a change notification
        /// is raised, as FillCollection does.
        /// </summary>
        public bool NoData => !Studiewijzers.Any();

        /// <summary>
        /// With items present this is the oldest LastSynchronized, so one stale entry determines
        /// the value. With no items, a connected device gets DateTime.Now and an offline one gets
        /// DateTime.MinValue, so FormatLastSynchronized receives different inputs for the two
        /// cases.
        /// </summary>
        public DateTime LastSynchronized
        {
            get
            {
                if (!Studiewijzers.Any())
                {
                    if (IsConnected)
                    {
                        return DateTime.Now;
                    }
                    else
                    {
                        return DateTime.MinValue;
                    }
                }
                else
                {
                    return Studiewijzers.Min(item => item.LastSynchronized);
                }
            }
        }

        public string LastSynchronizedDisplay => CalendarHelper.FormatLastSynchronized(LastSynchronized);

        public StudiewijzersViewModel(IStudiewijzersProvider studiewijzerProvider, IUserContextService userContextService, IMessengerService messengerService)
        {
            this.studiewijzerProvider = studiewijzerProvider ?? throw new ArgumentNullException(nameof(studiewijzerProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            Studiewijzers = new MagisterObservableCollection<Studiewijzer>();

            // The lambda drops the sender and passes only the Studiewijzer on. CleanUp removes
            // this subscription using the same instance and message name.
            messengerService.Subscribe<StudiewijzersProvider, Studiewijzer>(this, MessageType.TimeOut.ToString(), (sender, args) => { MessageArrived(args); });

            // The parameter must be a Studiewijzer; its Id is passed as a plain int, which
            // StudiewijzerOnderdelenViewModel.InitializeAsync casts back. Any other parameter type
            // makes the as-cast give null, and reading Id then throws.
            navigateToOnderdelenCommand = new Command(async (object parameter) =>
            {
                await NavigationService.NavigateToPageAsync(Pages.StudiewijzerOnderdelen, (parameter as Studiewijzer).Id);
            });

            // Calls Synchronize directly when connected, bypassing ShouldRefresh. The finally
            // block resets the busy flags and re-evaluates CanPullToRefresh even after an
            // exception.
            pullToRefreshCommand = new Command(async () =>
            {
                try
                {
                    if (IsConnected)
                    {
                        await Synchronize();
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

        /// <summary>
        /// Removes the handler registered in the constructor before running the base cleanup.
        /// </summary>
        public override void CleanUp()
        {
            messengerService.Unsubscribe<StudiewijzersProvider, Studiewijzer>(this, MessageType.TimeOut.ToString());
            base.CleanUp();
        }

        /// <summary>
        /// Synchronous and cache-only, so items show before InitializeAsync reaches the network.
        /// </summary>
        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);

            // Direct wat data projecteren voor een soepele initiele load.
            System.Collections.Generic.List<Studiewijzer> onderdelen = studiewijzerProvider.GetStudiewijzersFromCache();
            FillCollection(onderdelen);
        }

        /// <summary>
        /// The parameter is an optional page title string: null or empty falls back to the
        /// STUDIEWIJZERS resource, and a non-string parameter makes the cast throw. LogTitle is set
        /// to that resource in every case.
        /// </summary>
        public override async Task InitializeAsync(object parameter)
        {
            string titel = (string)parameter;
            PageTitle = string.IsNullOrEmpty(titel) ? Core.Resource.ViewResourceStrings.STUDIEWIJZERS : titel;
            LogTitle = Core.Resource.ViewResourceStrings.STUDIEWIJZERS;
            if (ShouldRefresh()) await Synchronize();
        }

        /// <summary>
        /// Fetches from the Online source through ServiceCallHelper.HandleProviderCallExceptions
        /// with the dialog, account, authentication and user-context services, then refills the
        /// list.
        /// </summary>
        public async Task Synchronize()
        {
            System.Collections.Generic.List<Studiewijzer> studiewijzers = await ServiceCallHelper.HandleProviderCallExceptions(studiewijzerProvider.GetStudiewijzersAsync(userContextService.HuidigKindPersoonId, Source.Online), DialogService, UserAccountsProvider, AuthenticateService, userContextService);
            FillCollection(studiewijzers);
        }

        /// <summary>
        /// Unlike the onderdelen list, an empty but non-null result clears the collection; only
        /// null leaves it as it is. NoData and LastSynchronizedDisplay are raised by hand because
        /// ReplaceRange keeps the same collection instance, so the Studiewijzers setter does not
        /// run.
        /// </summary>
        private void FillCollection(System.Collections.Generic.List<Studiewijzer> studiewijzers)
        {
            if (studiewijzers != null)
            {
                Studiewijzers.ReplaceRange(studiewijzers.OrderBy(sw => sw.Titel));
                this.RaisePropertyChanged(() => NoData);
                this.RaisePropertyChanged(() => LastSynchronizedDisplay);
            }
        }

        /// <summary>
        /// Swaps in the received object for the item with the same Id; NoData and the sync display
        /// are not raised again here.
        /// </summary>
        private void MessageArrived(Studiewijzer studiewijzer)
        {
            Studiewijzers.ReplaceObjectByFunc(item => item.Id == studiewijzer.Id, studiewijzer);
        }

        private bool CanPullToRefresh()
        {
            return IsConnected && !IsPulledToRefresh && !IsBusy;
        }

        /// <summary>
        /// Offline never refreshes and an empty list always does. Otherwise it refreshes once the
        /// oldest LastSynchronized plus 5 minutes is at or before now; for example, 09:00 becomes
        /// due at 09:05.
        /// </summary>
        private bool ShouldRefresh()
        {
            if (!IsConnected)
            {
                return false;
            }

            if (Studiewijzers.Count == 0)
            {
                return true;
            }

            return Studiewijzers.Min(min => min.LastSynchronized).AddMinutes(REFFRESH_TIMEOUT) <= DateTime.Now;
        }
    }
}
