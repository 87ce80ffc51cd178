/*
 * Lets the user page through their parent-evening invitations, with one OuderavondViewModel for
 * each invitation. The constructor subscribes to two provider messages. InitializeAsync may call
 * Synchronize, which asks the provider to fetch; the provider then publishes one of those
 * messages. Its handler rebuilds the list from the cache through PopulateViewModelData, picks the
 * index to show, and clears IsBusy. Initialize fills the list synchronously from the cache alone.
 * SelectedOuderavondIndex drives the current, previous and next items and the hint properties.
 * CleanUp removes both subscriptions.
 */
using Magister.Api.Interface;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Helper;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using Magister.Core.Interfaces;
using System;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api;
using Xamarin.Forms;
using System.Collections.Generic;
using Magister.Core.Extension;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class OuderavondenViewModel : BaseViewModel
    {
        #region Fields and Properties
        readonly IOuderavondenProvider ouderavondenProvider;
        readonly IUserContextService userContextService;
        readonly IUserAccountsProvider userAccountsProvider;
        readonly IMessengerService messengerService;
        /// <summary>
        /// -1 means there is no pending target. InitializeAsync sets it, and
        /// GetOuderavondIndexToNavigateTo uses it once and then resets it.
        /// </summary>
        int UitnodigingIdToNavigateTo = -1;
        /// <summary>
        /// Holds the default DateTime until the first populate, so the staleness check in
        /// ShouldSynchronize is true the first time.
        /// </summary>
        DateTime lastSynchronized;

        int selectedOuderavondIndex;
        bool noData;
        Uitnodigingen uitnodigingen;
        public MagisterObservableCollection<OuderavondViewModel> Ouderavonden { get; } = new MagisterObservableCollection<OuderavondViewModel>();
        #endregion

        #region Constructors
        public OuderavondenViewModel(IOuderavondenProvider ouderavondenProvider, IUserContextService userContextService, IUserAccountsProvider userAccountsProvider, IMessengerService messengerService)
        {
            this.ouderavondenProvider = ouderavondenProvider ?? throw new ArgumentNullException(nameof(IOuderavondenProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(IUserContextService));
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(IUserAccountsProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

            PageTitle = "Ouderavond";

            // Results of Synchronize arrive only through these two handlers; Synchronize itself
            // does not update the list.
            messengerService.Subscribe<IOuderavondenProvider>(this, OuderavondenProvider.MESSAGE_UITNODIGINGEN_UPDATED, OnUitnodigingenUpdated);
            messengerService.Subscribe<IOuderavondenProvider, int>(this, OuderavondenProvider.MESSAGE_UITNODIGING_UPDATED, OnUitnodigingUpdated);
        }
        #endregion
        #region View Properties
        public string LastSynchronizedDisplay
        {
            get
            {
                return CalendarHelper.FormatLastSynchronized(lastSynchronized);
            }
        }
        /// <summary>
        /// Returns the index of the ouderavond uitnodiging in view.
        /// </summary>
        public int SelectedOuderavondIndex
        {
            get
            {
                return selectedOuderavondIndex;
            }
            set
            {
                if (selectedOuderavondIndex == value)
                    return;
                selectedOuderavondIndex = value;
                // Every property derived from the index is notified here, by name, including the
                // index itself.
                OnPropertyChanged("CurrentOuderavond");
                OnPropertyChanged("HintInschrijvenVisible");
                OnPropertyChanged("HintMessage");
                OnPropertyChanged("HintVisible");
                OnPropertyChanged("HintVisibilityCommand");
                OnPropertyChanged("NextOuderavond");
                OnPropertyChanged("HasNextOuderavond");
                OnPropertyChanged("NextOuderavondCommand");
                OnPropertyChanged("PrevOuderavond");
                OnPropertyChanged("HasPrevOuderavond");
                OnPropertyChanged("PrevOuderavondCommand");
                OnPropertyChanged("SelectedOuderavondIndex");
            }
        }
        public OuderavondViewModel CurrentOuderavond
        {
            get
            {
                // Gives null when the index is past the end, for example on an empty list.
                if (Ouderavonden == null || SelectedOuderavondIndex >= Ouderavonden.Count)
                    return null;
                return Ouderavonden[SelectedOuderavondIndex];
            }
        }
        public string NextOuderavond
        {
            get
            {
                // Gives empty on the last item. For example, with Count 3 and index 2, 2 + 1
                // equals 3, so the result is empty.
                if (Ouderavonden == null || Ouderavonden.Count <= 1 || Ouderavonden.Count == SelectedOuderavondIndex + 1)
                    return string.Empty;
                return Ouderavonden[SelectedOuderavondIndex + 1].PageTitle;
            }
        }
        public bool HasNextOuderavond
        {
            get
            {
                return Ouderavonden.Count > 1 && Ouderavonden.Count > SelectedOuderavondIndex + 1;
            }
        }
        public Command NextOuderavondCommand
        {
            get
            {
                // A new Command is created on each read. Its CanExecute follows HasNextOuderavond,
                // and the setter on the index raises all dependent notifications.
                return new Command(() => { SelectedOuderavondIndex++; }, () => HasNextOuderavond);
            }
        }
        public string PrevOuderavond
        {
            get
            {
                // Gives empty on the first item or on an empty list.
                if (Ouderavonden == null || Ouderavonden.Count == 0 || SelectedOuderavondIndex == 0)
                    return string.Empty;
                return Ouderavonden[SelectedOuderavondIndex - 1].PageTitle;
            }
        }
        public bool HasPrevOuderavond
        {
            get
            {
                return Ouderavonden.Count > 1 && SelectedOuderavondIndex > 0;
            }
        }
        public Command PrevOuderavondCommand
        {
            get
            {
                return new Command(() => { SelectedOuderavondIndex--; }, () => HasPrevOuderavond);
            }
        }
        public bool ShowPaddles
        {
            get
            {
                // The previous/next paddles only appear when there are at least two invitations.
                return Ouderavonden.Count > 1;
            }
        }
        public bool NoData
        {
            get { return noData; }
            set
            {
                if (noData == value)
                    return;

                SetProperty(ref noData, value);
            }
        }
        public Uitnodigingen Uitnodigingen
        {
            get
            {
                return uitnodigingen;
            }
            // Only PopulateViewModelData assigns this. A new value notifies all hint properties
            // that read the provider's hint flags.
            private set
            {
                if (Equals(uitnodigingen, value))
                    return;

                uitnodigingen = value;
                OnPropertyChanged("HintSwipeVisible");
                OnPropertyChanged("HintMessage");
                OnPropertyChanged("HintVisible");
                OnPropertyChanged("HintVisibilityCommand");
                OnPropertyChanged("HintInschrijvenVisible");
                OnPropertyChanged("Uitnodigingen");
            }
        }
        public bool HintSwipeVisible
        {
            get
            {
                // The swipe hint needs both the provider flag and more than one invitation to
                // swipe through.
                return Uitnodigingen != null && (Uitnodigingen.ShowMultiOuderavondenHint && Ouderavonden?.Count > 1);
            }
        }
        public bool HintInschrijvenVisible
        {
            get
            {
                return Uitnodigingen != null && Uitnodigingen.ShowMustInschrijvenHint && CurrentOuderavond != null && CurrentOuderavond.KanInschrijvingVersturen;
            }
        }
        public string HintMessage
        {
            get
            {
                // The swipe hint takes priority, so when both hints apply the swipe message is
                // shown.
                if (HintSwipeVisible)
                    return Resource.ViewModelResourceStrings.OUDERAVOND_HINT_SWIPE_MULTI_OUDERAVOND;
                if (HintInschrijvenVisible)
                    return Resource.ViewModelResourceStrings.OUDERAVOND_HINT_INSCHRIJVEN_KLIK;
                return string.Empty;
            }
        }
        public bool HintVisible
        {
            get
            {
                return HintSwipeVisible || HintInschrijvenVisible;
            }
        }
        Command hintVisibilityCommand;

        public Command HintVisibilityCommand
        {
            get
            {
                // The command is created once and reused. It removes only the hint that is
                // currently shown, swipe first, and then asks the view to re-read HintVisible.
                return hintVisibilityCommand ?? (hintVisibilityCommand = new Command(() =>
                {
                    if (HintSwipeVisible)
                    {
                        ouderavondenProvider.RemoveMultiOuderavondenHint(userContextService.AccountId);
                    }
                    else if (HintInschrijvenVisible)
                    {
                        ouderavondenProvider.RemoveMustInschrijvenHint(userContextService.AccountId);
                    }
                    RaisePropertyChanged(() => HintVisible);
                }));
            }
        }
        #endregion

        #region LifeCycle
        public override void Initialize(object parameter)
        {
            PopulateViewModelData();
        }

        public override async Task InitializeAsync(object parameter)
        {
            bool isNavigatingToSpecificUitnodiging = false;
            if (parameter != null)
            {
                isNavigatingToSpecificUitnodiging = true;
                (var personeelId, var uitnodigingId) = (ValueTuple<int, int>)parameter;
                UitnodigingIdToNavigateTo = uitnodigingId;
            }
            // Synchronizes when online and the data is either more than ten minutes old or the
            // list is still empty. It always synchronizes when a specific invitation was asked
            // for.
            if ((IsConnected && (ShouldSynchronize(lastSynchronized) || !Ouderavonden.Any())) || isNavigatingToSpecificUitnodiging)
                await Synchronize();
        }

        public override void CleanUp()
        {
            messengerService.Unsubscribe<IOuderavondenProvider>(this, OuderavondenProvider.MESSAGE_UITNODIGINGEN_UPDATED);
            messengerService.Unsubscribe<IOuderavondenProvider, int>(this, OuderavondenProvider.MESSAGE_UITNODIGING_UPDATED);
            base.CleanUp();
        }
        #endregion
        #region events

        private bool ShouldSynchronize(DateTime last)
        {
            // Compares against the field, not the argument. For example, with a last sync at
            // 12:00, this is true from just after 12:10 local time.
            return lastSynchronized.AddMinutes(10).ToLocalTime() < DateTime.Now;
        }

        private async Task Synchronize()
        {
            // IsBusy is cleared again in the message handlers and in PopulateViewModelData, not in
            // this method.
            IsBusy = true;
            await ouderavondenProvider
                .GetOuderavondUitnodigingen(userContextService.MijnPersoonId, userContextService.AccountId)
                .HandleProviderCallExceptions(DialogService, UserAccountsProvider, AuthenticateService, userContextService);
        }

        private void OnUitnodigingUpdated(IOuderavondenProvider sender, int uitnodigingId)
        {
            // Only the invitation with this id is re-initialized; all others keep their view
            // models.
            PopulateViewModelData(uitnodigingId);
            IsBusy = false;
        }

        private void OnUitnodigingenUpdated(IOuderavondenProvider sender)
        {
            PopulateViewModelData();
            // Runs after the list has been repopulated and sorted, so the index is worked out
            // against the new order.
            int next = GetOuderavondIndexToNavigateTo();
            SelectedOuderavondIndex = next;
            RaisePropertyChanged(() => SelectedOuderavondIndex);
            IsBusy = false;
        }

        private int GetOuderavondIndexToNavigateTo()
        {
            // 0 means "no target". For example, a pending id 7 found at position 2 gives 2; an id
            // that is not found gives 0.
            int uitnodigingId = 0;
            var index = 0;
            if (UitnodigingIdToNavigateTo > -1)
            {
                uitnodigingId = UitnodigingIdToNavigateTo;
                // The target is reset so that later updates fall back to keeping the current
                // invitation.
                UitnodigingIdToNavigateTo = -1;
            }
            else if (CurrentOuderavond != null)
            {
                // CurrentOuderavond is read at the existing index in the already re-sorted list.
                uitnodigingId = CurrentOuderavond.Uitnodiging.Id;
            }
            if (uitnodigingId != 0)
            {
                var vm = Ouderavonden.FirstOrDefault(o => o.Uitnodiging.Id == uitnodigingId);
                index = vm == null ? 0 : Ouderavonden.IndexOf(vm);
            }
            return index;
        }

        private void NavigateToUitnodiging(int uitnodigingId)
        {
            // Selects the invitation with this id, or the first one when the id is not present.
            var vm = Ouderavonden.FirstOrDefault(o => o.Uitnodiging.Id == uitnodigingId);
            var index = vm == null ? 0 : Ouderavonden.IndexOf(vm);
            SelectedOuderavondIndex = index;
            RaisePropertyChanged(() => SelectedOuderavondIndex);
        }
        /// <summary>
        /// Fills the viewmodel with data from the (cache) Provider if available.
        /// </summary>
        /// <param name="uitnodigingToUpdate">No unnecessary remakes of viewmodels. (Performance)</param>
        private void PopulateViewModelData(int? uitnodigingToUpdate = null)
        {
            // The data comes from the cache only. When the cache has nothing, the existing list
            // stays as it is.
            Uitnodigingen = ouderavondenProvider.GetCachedUitnodigingen(userContextService.AccountId);
            if (Uitnodigingen != null)
            {
                // The order matters: first add or refresh, then drop what is gone, and then sort
                // by the local end of registration so the paging order is stable.
                CreateOrUpdateUitnodigingen(Uitnodigingen, uitnodigingToUpdate);
                RemoveMissingUitnodigingen(Uitnodigingen);
                Ouderavonden.Sort(o => o.EindeInschrijvenLocal);
                lastSynchronized = Uitnodigingen.LastSynchronized;
            }
            // NoData is recomputed even when the cache is empty, so an empty list shows the
            // no-data state.
            NoData = Ouderavonden.Count == 0;
            IsBusy = false;
            RaisePropertyChanged(() => NextOuderavond);
            RaisePropertyChanged(() => CurrentOuderavond);
            RaisePropertyChanged(() => HasNextOuderavond);
            RaisePropertyChanged(() => ShowPaddles);
            RaisePropertyChanged(() => SelectedOuderavondIndex);
            RaisePropertyChanged(() => LastSynchronizedDisplay);
            RaisePropertyChanged(() => HintVisible);
            RaisePropertyChanged(() => HintMessage);
        }

        private void CreateOrUpdateUitnodigingen(Uitnodigingen uitnodigingen, int? uitnodigingToUpdate)
        {
            foreach (var uitnoding in uitnodigingen.Items)
            {
                // View models are matched to invitations by Id. A new invitation gets a view model
                // resolved from the container and initialized with it.
                var existing = Ouderavonden.FirstOrDefault(o => o.Uitnodiging.Id == uitnoding.Id);
                if (existing == null)
                {
                    var vm = DependencyContainer.Instance.Resolve<OuderavondViewModel>();
                    vm.Initialize(uitnoding);
                    Ouderavonden.Add(vm);
                }
                else
                {
                    // When one id is given, only that existing view model is re-initialized. New
                    // invitations are still added no matter which id was given.
                    if (uitnodigingToUpdate != null)
                    {
                        if (uitnodigingToUpdate != existing.Uitnodiging.Id)
                            continue; // Skip if this is not our specific vm
                    }
                    existing.Initialize(uitnoding);
                }
            }
        }
        private void RemoveMissingUitnodigingen(Uitnodigingen uitnodigingen)
        {
            var toRemove = new List<OuderavondViewModel>();
            foreach (var vm in Ouderavonden)
            {
                // Collects first and removes afterwards, because removing inside the foreach would
                // change the collection while it is being enumerated.
                if (!uitnodigingen.Items.Any(u => u.Id == vm.Uitnodiging.Id))
                {
                    toRemove.Add(vm);
                }
            }
            if (toRemove.Count > 0)
            {
                // The selection goes back to 0 before any removal, so the index cannot point past
                // the shortened list.
                SelectedOuderavondIndex = 0;
                foreach (var remove in toRemove)
                {
                    Ouderavonden.Remove(remove);
                }
            }
        }
        #endregion
    }
}
