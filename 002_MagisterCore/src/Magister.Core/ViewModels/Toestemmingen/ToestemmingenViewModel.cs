/*
 * Steps the user through the open consent forms, one view model per student. Initialize fills the
 * list from the provider's cache, and InitializeAsync asks the provider to fetch the consents and
 * then their questions. A messenger subscription, made in the constructor and dropped in CleanUp,
 * resyncs every item's questions when the provider reports an update. SelectedToestemmingIndex is
 * the shared cursor that the current, next and previous properties and commands read.
 * NextToestemmingCommand sends the current form and then either moves the cursor or, on the last
 * form, opens the success page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Model.Toestemmingen;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Toestemmingen
{
    public class ToestemmingenViewModel : BaseViewModel
    {

        #region Properties
        private ICommand sluitenCommand;
        private readonly IMessengerService messengerService;
        public MagisterObservableCollection<ToestemmingViewModel> Toestemmingen { get; } = new MagisterObservableCollection<ToestemmingViewModel>();
        private readonly IToestemmingenProvider toestemmingenProvider;
        private readonly IUserContextService userContextService;

        private int _selectedToestemmingIndex;
        private readonly INavigationService navigationService;

        public ToestemmingenViewModel(IToestemmingenProvider toestemmingenProvider, IUserContextService userContextService, INavigationService navigationService, IMessengerService messengerService)
        {
            this.toestemmingenProvider = toestemmingenProvider ?? throw new ArgumentNullException(nameof(toestemmingenProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            PageTitle = "Toestemming";
            // Paired with the Unsubscribe in CleanUp; until CleanUp runs, OnVragenUpdated runs on
            // every MESSAGE_VRAGEN_UPDATED from the provider.
            this.messengerService.Subscribe<IToestemmingenProvider>(this, ToestemmingenProvider.MESSAGE_VRAGEN_UPDATED, OnVragenUpdated);
        }


        public ICommand SluitenCommand => sluitenCommand ?? (sluitenCommand = new Xamarin.Forms.Command(async () => await navigationService.NavigateBackAsync()));

        public int SelectedToestemmingIndex
        {
            get => _selectedToestemmingIndex;
            set
            {
                if (_selectedToestemmingIndex == value) return;
                _selectedToestemmingIndex = value;
                // Raises changes for every property derived from the index, so bindings re-read
                // the current item, neighbour names, visibility flags and commands after each
                // move.
                OnPropertyChanged(nameof(CurrentToestemming));
                OnPropertyChanged(nameof(NextToestemmingCommand));
                OnPropertyChanged(nameof(NextToestemming));
                OnPropertyChanged(nameof(HasNextToestemming));
                OnPropertyChanged(nameof(PrevToestemming));
                OnPropertyChanged(nameof(HasPrevToestemming));
                OnPropertyChanged(nameof(PrevToestemmingCommand));
                OnPropertyChanged(nameof(SelectedToestemmingIndex));
            }
        }

        public ToestemmingViewModel CurrentToestemming
        {
            get
            {
                // Returns null when the index is past the end, which includes an empty list at
                // index 0.
                if (Toestemmingen == null || SelectedToestemmingIndex >= Toestemmingen.Count) return null;
                return Toestemmingen[SelectedToestemmingIndex];
            }
        }

        public string NextToestemming
        {
            get
            {
                if (Toestemmingen == null || Toestemmingen.Count == 0) return string.Empty;
                // On the last item the label reads Klaar: with 3 items and index 2, Count equals
                // index + 1.
                if ((Toestemmingen.Count) == (SelectedToestemmingIndex + 1)) return "Klaar";
                return Toestemmingen[(SelectedToestemmingIndex + 1)].UserAccount.Kind.Roepnaam;

            }
        }

        public bool HasNextToestemming
        {
            get
            {
                // With 3 items, index 0 or 1 gives true and index 2 gives false; a single item
                // always gives false.
                return Toestemmingen.Count > 1 && Toestemmingen.Count > (SelectedToestemmingIndex + 1);
            }
        }

        private Xamarin.Forms.Command nextToestemmingCommand;

        /// <summary>
        /// Cached after first read, so the same instance is reused. CanExecute asks whether the
        /// current form may be saved and is false when there is no current item.
        /// </summary>
        public Xamarin.Forms.Command NextToestemmingCommand => nextToestemmingCommand ?? (nextToestemmingCommand = new Xamarin.Forms.Command(async () =>
        {
            var toestemmingVragenMoetenInvullen = CurrentToestemming.Toestemming.MoetInvullen;
            // Sends the answers when the form is not yet synced or still must be filled in.
            if (!CurrentToestemming.IsSynced || toestemmingVragenMoetenInvullen)
                await CurrentToestemming.SendToestemmingVragen();

            if ((Toestemmingen.Count) == (SelectedToestemmingIndex + 1))
            {
                // On the last form the page only closes once the form reports IsSynced; otherwise
                // the user stays on this form.
                if (CurrentToestemming.IsSynced)
                {
                    await NavigationService.NavigateBackAsync();
                    // The success message is formal for a parent account and informal otherwise.
                    await NavigationService.NavigateToPageModalAsync(Pages.ToestemmingenGelukt, UserAccountsProvider.GetActiveUserAccount().IsOuderAccount ? "U kunt uw keuze terugvinden en aanpassen bij de gegevens van uw kind." : "Je kunt je keuze terugvinden en aanpassen bij je gegevens.");
                }
            }
            else SelectedToestemmingIndex++;
        }, () => CurrentToestemming?.CanOpslaan ?? false));

        public string PrevToestemming
        {
            get
            {
                // Empty on the first item; otherwise the Roepnaam of the child before the current
                // one.
                if (Toestemmingen == null || Toestemmingen.Count == 0 || SelectedToestemmingIndex == 0) return string.Empty;
                return Toestemmingen[(SelectedToestemmingIndex - 1)].UserAccount.Kind.Roepnaam;
            }
        }

        public bool HasPrevToestemming
        {
            get { return Toestemmingen.Count > 1 && SelectedToestemmingIndex > 0; }
        }

        public Xamarin.Forms.Command PrevToestemmingCommand
        {
            get
            {
                // A new Command on each read; it does nothing at index 0, so this command never
                // moves the cursor below zero.
                return new Xamarin.Forms.Command(() =>
                {
                    if (SelectedToestemmingIndex != 0) SelectedToestemmingIndex--;
                });
            }
        }

        #endregion

        #region Magister.Core.ViewModels.Base overrides

        public override void Initialize(object parameter)
        {
            // Fills the list synchronously from cache; the fresh fetch happens in InitializeAsync.
            PopulateViewModelData();
        }

        public override async Task InitializeAsync(object parameter)
        {
            // Nothing is fetched offline. Consents are fetched before their questions, each call
            // is wrapped by ServiceCallHelper, and IsBusy is cleared after both.
            if (IsConnected)
            {
                IsBusy = true;
                await ServiceCallHelper.HandleProviderCallExceptions(toestemmingenProvider.GetToestemmingen(UserAccountsProvider.GetActiveUserAccount()), DialogService, UserAccountsProvider, AuthenticateService, userContextService);

                IsBusy = true;
                await ServiceCallHelper.HandleProviderCallExceptions(toestemmingenProvider.GetToestemmingVragen(UserAccountsProvider.GetActiveUserAccount()), DialogService, UserAccountsProvider, AuthenticateService, userContextService);

                IsBusy = false;
            }
        }

        public override void CleanUp()
        {
            messengerService.Unsubscribe<IToestemmingenProvider>(this, ToestemmingenProvider.MESSAGE_VRAGEN_UPDATED);
            base.CleanUp();
        }
        #endregion

        #region Private methods

        private void PopulateViewModelData()
        {
            var toestemmingen = toestemmingenProvider.GetCachedToestemmingen(UserAccountsProvider.GetActiveUserAccount());

            // A null cache leaves the list as it is, but the property changes below are still
            // raised.
            if (toestemmingen != null)
            {
                // Adds or updates first, then prunes entries the cache no longer holds.
                CreateOrUpdateToestemmingen(toestemmingen);
                RemoveRemovedChacheToestemmingen(toestemmingen);
            }

            RaisePropertyChanged(() => NextToestemming);
            RaisePropertyChanged(() => CurrentToestemming);
            RaisePropertyChanged(() => HasNextToestemming);
            RaisePropertyChanged(() => SelectedToestemmingIndex);
        }

        private void CreateOrUpdateToestemmingen(Api.Model.Toestemmingen.Toestemmingen toestemmingen)
        {
            foreach (var toestemming in toestemmingen.Items)
            {
                // Only forms that are enabled, must be filled in and may be saved get a view
                // model; the others are skipped but not removed here.
                if (toestemming.Enabled && toestemming.MoetInvullen && toestemming.MagOpslaan)
                {
                    var kindAccount = GetKindAccountForToestemming(toestemming);
                    // Matched by student id, so one view model exists per student and a repeated
                    // load updates it in place.
                    var viewmodel =
                        Toestemmingen.FirstOrDefault(o => o.Toestemming.IdPersoonLeerling == toestemming.IdPersoonLeerling);

                    if (viewmodel == null)
                    {
                        var vm = new ToestemmingViewModel(userContextService, toestemmingenProvider, messengerService);
                        vm.CopyInjectedDependencies(this);
                        // The tuple passes the form, the matching account (null if none matched)
                        // and false.
                        vm.Initialize((toestemming, kindAccount, false));
                        Toestemmingen.Add(vm);
                    }
                    else
                    {
                        viewmodel.Initialize((toestemming, kindAccount, false));
                    }
                }
            }
        }

        private void RemoveRemovedChacheToestemmingen(Api.Model.Toestemmingen.Toestemmingen toestemmingen)
        {
            var removedViewModels = new List<ToestemmingViewModel>();

            foreach (var vm in Toestemmingen)
            {
                // Compared against all cached items, not only the filtered ones, so a view model
                // is dropped only when its student id is gone from Items entirely.
                if (!toestemmingen.Items.Any(toestemming => toestemming.IdPersoonLeerling == vm.Toestemming.IdPersoonLeerling))
                {
                    removedViewModels.Add(vm);
                }
            }

            if (removedViewModels.Count > 0)
            {
                // The cursor is reset before removal so it cannot point past the shortened list.
                SelectedToestemmingIndex = 0;
                foreach (var vm in removedViewModels)
                {
                    Toestemmingen.Remove(vm);
                }
            }
        }

        /// <summary>
        /// Resyncs the questions of every listed view model and raises NextToestemming; the
        /// provider argument is not read.
        /// </summary>
        private void OnVragenUpdated(IToestemmingenProvider provider)
        {
            foreach(var vm in Toestemmingen)
            {
                vm.SyncVragen();
            }

            RaisePropertyChanged(() => NextToestemming);
        }

        /// <summary>
        /// An account with a Kind matches on Kind.PersoonId and one without matches on its own
        /// PersonId; returns null when no account matches.
        /// </summary>
        private UserAccount GetKindAccountForToestemming(Toestemming toestemming)
        {
            return
                UserAccountsProvider.GetUserAccounts()
                    .FirstOrDefault(
                        ua =>
                            ua.Kind != null
                                ? ua.Kind.PersoonId == toestemming.IdPersoonLeerling
                                : ua.PersonId == toestemming.IdPersoonLeerling);
        }
        #endregion
    }
}
