/*
 * Shows one consent request for a user account and lets the user answer its questions. It works in
 * two modes: read-only, with a command that opens an editable instance of the same page, or
 * editable, with a save action. Initialize unpacks a (Toestemming, UserAccount, bool) tuple and
 * fills Vragen with each question's Clone() result. Approve and decline commands set an answer on
 * a question in Vragen and mark it unsynced when the answer changes. Save posts Vragen through the
 * provider and navigates back. Editing and saving depend on connectivity, the busy flag and
 * whether every question is answered, and the commands are told to re-query when those inputs
 * change.
 */
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Model.Toestemmingen;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Extension;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Toestemmingen
{
    public class ToestemmingViewModel : BaseViewModel
    {
        public IUserContextService UserContextService { get; }
        public IToestemmingenProvider ToestemmingenProvider { get; }
        public IMessengerService MessengerService { get; }

        public ToestemmingViewModel(IUserContextService userContextService, IToestemmingenProvider toestemmingenProvider, IMessengerService messengerService)
        {
            UserContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            ToestemmingenProvider = toestemmingenProvider ?? throw new ArgumentNullException(nameof(toestemmingenProvider));
            MessengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
        }

        #region Properties

        private Command<ToestemmingVraag> approvedCommand;
        private Command<ToestemmingVraag> declinedCommand;

        /// <summary>
        /// Both answer commands take the tapped question as parameter, and their CanExecute returns
        /// false while IsBusy.
        /// </summary>
        public Command<ToestemmingVraag> DeclinedCommand
        {
            get
            {
                return declinedCommand ?? (declinedCommand = new Command<ToestemmingVraag>(
                    vraag =>
                    {
                        SetToestemming(vraag, false);
                    }, _ => !IsBusy));
            }
        }

        public Command<ToestemmingVraag> ApprovedCommand
        {
            get
            {
                return approvedCommand ?? (approvedCommand = new Command<ToestemmingVraag>(
                    vraag =>
                    {
                        SetToestemming(vraag, true);
                    }, _ => !IsBusy));
            }
        }

        private Command moreInfoCommand;
        public Command MoreInfoCommand => moreInfoCommand ?? (moreInfoCommand = new Command(async () =>
        {
            // Opens the information page modally, passing the Toestemming itself.
            await NavigationService.NavigateToPageModalAsync(Pages.ToestemmingenInformatie, Toestemming);
        }));

        private Command wijzigCommand;
        /// <summary>
        /// Passes the same toestemming and account with isReadOnly false, which opens the editable
        /// mode. Its CanExecute needs only connectivity and MagOpslaan, whereas CanWijzig also
        /// requires IsReadOnly.
        /// </summary>
        public Command WijzigCommand => wijzigCommand ?? (wijzigCommand = new Command(
            async () => { await NavigationService.NavigateToPageModalAsync(Pages.Toestemming, (Toestemming, UserAccount, false)); },
            () => IsConnected && Toestemming?.MagOpslaan == true));

        private Command opslaanCommand;
        /// <summary>
        /// Navigation back waits until SendToestemmingVragen has finished.
        /// </summary>
        public Command OpslaanCommand => opslaanCommand ?? (opslaanCommand = new Command(
            async () =>
            {
                await SendToestemmingVragen();
                await NavigationService.NavigateBackAsync();
            }, () => CanOpslaan));

        private Command sluitenCommand;
        public Command SluitenCommand => sluitenCommand ?? (sluitenCommand = new Command(async () => { await NavigationService.NavigateBackAsync(); }));

        private Toestemming toestemming;
        public Toestemming Toestemming
        {
            get { return toestemming; }
            private set
            {
                // CanWijzig and WijzigCommand both read MagOpslaan from this value, so they are
                // notified together with it.
                if (Equals(toestemming, value)) { return; }
                toestemming = value;
                OnPropertyChanged(nameof(CanWijzig));
                OnPropertyChanged(nameof(WijzigCommand));
                OnPropertyChanged();
            }
        }


        private UserAccount userAccount;
        public UserAccount UserAccount
        {
            get { return userAccount; }
            private set
            {
                if (Equals(userAccount, value)) { return; }
                userAccount = value;
                // Naam is derived from the account, so it is re-raised here.
                OnPropertyChanged(nameof(Naam));
                OnPropertyChanged();
            }
        }

        private List<ToestemmingVraag> vragen;
        public List<ToestemmingVraag> Vragen
        {
            get { return vragen; }
            internal set
            {
                // Every value derived from the questions is notified, including the command's
                // name, so bindings re-read it.
                if (Equals(Vragen, value)) { return; }
                vragen = value;
                OnPropertyChanged(nameof(CanOpslaan));
                OnPropertyChanged(nameof(OpslaanCommand));
                OnPropertyChanged(nameof(IsSynced));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Prefers the child's full name when the account has a Kind, otherwise the account's own
        /// name. With no account it returns an empty string.
        /// </summary>
        public string Naam => UserAccount == null ? string.Empty : UserAccount.Kind != null ? UserAccount.Kind.VolledigeNaam : UserAccount.Naam;


        private bool isReadOnly;
        public bool IsReadOnly
        {
            get { return isReadOnly; }
            private set
            {
                if (isReadOnly == value) { return; }
                isReadOnly = value;
                OnPropertyChanged(nameof(CanWijzig));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only for a read-only view that may switch to editing: online, read-only, and
        /// MagOpslaan true.
        /// </summary>
        public bool CanWijzig => IsConnected && IsReadOnly && Toestemming?.MagOpslaan == true;

        /// <summary>
        /// With three questions of which two are answered, All is false and saving stays off. A
        /// null list also gives false, because null == true is false.
        /// </summary>
        public bool CanOpslaan => IsConnected && !IsBusy && Vragen?.All(v => v.Toestemming.HasValue) == true;

        /// <summary>
        /// A null list counts as not synced. An empty list counts as synced, since All holds
        /// vacuously.
        /// </summary>
        public bool IsSynced => Vragen?.All(v => v.IsSynced) == true;

        #endregion

        #region Methods

        public override void Initialize(object parameter)
        {
            PageTitle = "Toestemming";
            // Throws unless the parameter is a boxed (Toestemming, UserAccount, bool) tuple, the
            // shape WijzigCommand passes.
            var (toestemming, userAccount, isReadOnly) = ((Toestemming, UserAccount, bool))parameter;

            Toestemming = toestemming;
            UserAccount = userAccount;
            IsReadOnly = isReadOnly;
            // The setters above only raise property notifications. This call makes the command
            // object itself re-query CanExecute.
            WijzigCommand.ChangeCanExecute();
            // Must follow the Toestemming assignment, because it reads Toestemming.Vragen.
            SyncVragen();

            base.Initialize(parameter);
        }

        public override void ConnectivityChanged(bool isConnected)
        {
            // Each command whose CanExecute reads IsConnected is re-queried, and CanOpslaan is
            // re-raised for bound controls.
            WijzigCommand.ChangeCanExecute();
            RaisePropertyChanged(() => CanOpslaan);
            OpslaanCommand.ChangeCanExecute();
        }

        public async Task SendToestemmingVragen()
        {
            // While true, CanOpslaan and the answer commands report false. It is cleared after the
            // awaited helper call, which wraps the provider task with the app's error handling.
            IsBusy = true;

            await ServiceCallHelper.HandleProviderCallExceptions(ToestemmingenProvider.PostToestemmingVragen(UserAccount, Toestemming, Vragen), DialogService, UserAccountsProvider, AuthenticateService, UserContextService);

            IsBusy = false;
        }

        public void SyncVragen()
        {
            // Replaces the whole list, so Vragen's setter notifies. A null question list leaves
            // Vragen null, which CanOpslaan and IsSynced both treat as false.
            Vragen = Toestemming.Vragen?.Select(v => v.Clone()).ToList();
        }

        private void SetToestemming(ToestemmingVraag vraag, bool toestemming)
        {
            // Only a real change marks the question unsynced, so re-tapping the same answer keeps
            // its state. An unanswered (null) question differs from both values, so its first
            // answer always clears IsSynced.
            if (vraag.Toestemming != toestemming)
            {
                vraag.IsSynced = false;
            }
            vraag.Toestemming = toestemming;
            // The question is changed in place, leaving the list reference unchanged, so Vragen's
            // setter never runs. The derived properties and the save command are therefore
            // notified by hand.
            RaisePropertyChanged(() => CanOpslaan);
            OpslaanCommand.ChangeCanExecute();
            RaisePropertyChanged(() => IsSynced);
        }
        #endregion
    }
}
