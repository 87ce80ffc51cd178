/*
 * Loads the PersoonlijkeGegevens of the active user account and decides whether they may be
 * edited. Initialize must run first: it sets UserAccount, calls GetOpleidingenAndToestemmingen and
 * fills the data from the provider's cache. InitializeAsync then refetches the data from the
 * webservice together with the opleidingen and toestemmingen. CanEditPersoonlijkeGegevens and the
 * cached EditCommand depend on the account, connectivity and loaded data, so steps that change
 * these re-raise them or call ChangeCanExecute. Update messages from the provider are merged into
 * the loaded object, and CleanUp removes that subscription before the base cleanup runs.
 */
namespace Magister.Core.ViewModels.Gegevens
{
    using Magister.Api.Enum;
    using Magister.Api.Providers;
    using Magister.Api.Interface;
    using Magister.Api.Model;
    using Magister.Api.Model.Toestemmingen;
    using Magister.Core.Enums;
    using Magister.Core.Extension;
    using Magister.Core.Helper;
    using Magister.Core.Interfaces;
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Xamarin.Forms;
    using Magister.Api.Providers.Interfaces;
    using Magister.Core.ViewModels.Gegevens;

    public class KindGegevensViewModel : GegevensViewModel
    {
        private readonly ILeerlingenPersoonlijkeGegevensProvider persoonlijkeGegevensProvider;
        private readonly IMessengerService messengerService;
        private readonly IUserContextService userContextService;

        private UserAccount userAccount;
        private Command editCommand;

        public KindGegevensViewModel(
            IOpleidingenProvider opleidingenProvider,
            ILeerlingenPersoonlijkeGegevensProvider persoonlijkeGegevensProvider,
            IMessengerService messengerService,
            IToestemmingenProvider toestemmingenProvider,
            IUserContextService userContextService)
            : base(opleidingenProvider, toestemmingenProvider, messengerService)
        {
            // Dependency injection
            this.persoonlijkeGegevensProvider = persoonlijkeGegevensProvider ?? throw new ArgumentNullException(nameof(persoonlijkeGegevensProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));

            // Subscribes this instance under the PersoonlijkeGegevensUpdated key for messages from
            // LeerlingenPersoonlijkeGegevensProvider. CleanUp must unsubscribe with the same
            // sender type, payload type and key.
            this.messengerService.Subscribe<LeerlingenPersoonlijkeGegevensProvider, Magister.Api.Model.PersoonlijkeGegevens>(this, MessageType.PersoonlijkeGegevensUpdated.ToString(), OnMessageUpdate);
        }

        public UserAccount UserAccount
        {
            get
            {
                return userAccount;
            }

            private set
            {
                if (Equals(userAccount, value))
                {
                    return;
                }

                userAccount = value;

                // CanEditPersoonlijkeGegevens and the CanExecute of EditCommand both depend on the
                // account, so they are raised before the account itself.
                OnPropertyChanged(nameof(CanEditPersoonlijkeGegevens));
                OnPropertyChanged(nameof(EditCommand));
                OnPropertyChanged(nameof(UserAccount));
            }
        }

        public bool CanEditPersoonlijkeGegevens => UserCanEditPersoonlijkeGegevens();

        public ICommand EditCommand
        {
            get
            {
                // Created once and cached, so its CanExecute is re-evaluated only when
                // ChangeCanExecute is called, as Initialize and InitializeAsync do.
                if (this.editCommand != null)
                {
                    return this.editCommand;
                }

                // The command parameter is ignored. Navigation uses PersoonIdPersoonlijkeGegevens
                // of the loaded data, which CanExecute requires to be non-null.
                this.editCommand = new Command<PersoonlijkeGegevens>(
                    parameter => { this.NavigationService.NavigateToPageModalAsync(Pages.MijnGegevensEdit, this.PersoonlijkeGegevens.PersoonIdPersoonlijkeGegevens); },
                    parameter => this.PersoonlijkeGegevens != null && UserCanEditPersoonlijkeGegevens());

                return this.editCommand;
            }
        }

        public override void Initialize(object parameter)
        {
            this.PageTitle = Resource.ViewResourceStrings.MIJN_GEGEVENS;

            // An active account must exist, because its PersonId is dereferenced below and in
            // InitializeAsync, which relies on this method having run first.
            var account = this.UserAccountsProvider.GetActiveUserAccount();
            this.UserAccount = account;

            this.GetOpleidingenAndToestemmingen(this.UserAccount);

            // Cached data fills the page synchronously, and InitializeAsync later replaces it with
            // webservice data.
            this.PersoonlijkeGegevens = this.persoonlijkeGegevensProvider.GetFromCache(this.UserAccount.PersonId);
            this.RaisePropertyChanged(() => this.LastSynchronizedDisplay);
            // The edit rule reads PersoonlijkeGegevens, so the rule and the command are refreshed
            // once the data is set.
            this.RaisePropertyChanged(() => this.CanEditPersoonlijkeGegevens);
            (this.EditCommand as Command)?.ChangeCanExecute();
        }

        public override async Task InitializeAsync(object parameter)
        {
            // Both loads run concurrently. The combined task goes to ServiceCallHelper together
            // with the dialog, account, authentication and user-context services.
            await ServiceCallHelper.HandleProviderCallExceptions(
                Task.WhenAll(
                    this.GetPersoonlijkeGegevensAsync(),
                    this.GetOpleidingenAndToestemmingenASync(this.UserAccount, this.UserAccount.PersonId)),
                this.DialogService,
                this.UserAccountsProvider,
                this.AuthenticateService,
                this.userContextService);

            // Re-evaluated after loading, because the IsAchttienJaar branch of the edit rule
            // depends on the fetched data.
            this.RaisePropertyChanged(() => this.CanEditPersoonlijkeGegevens);
            (this.EditCommand as Command)?.ChangeCanExecute();
        }

        protected override Toestemming GetToestemming()
        {
            // Null-safe on Toestemmingen and Items; returns null when no toestemming matches the
            // account's PersonId.
            return this.Toestemmingen?.Items?.FirstOrDefault(toestemming => toestemming.IdPersoonLeerling == this.UserAccount.PersonId);
        }

        public override void CleanUp()
        {
            // Unsubscribes before the base cleanup, so this instance gets no update messages once
            // it is cleaned up.
            this.messengerService.Unsubscribe<LeerlingenPersoonlijkeGegevensProvider, Magister.Api.Model.PersoonlijkeGegevens>(this, MessageType.PersoonlijkeGegevensUpdated.ToString());
            base.CleanUp();
        }

        public override void ConnectivityChanged(bool isConnected)
        {
            // The edit rule requires IsConnected, so it is re-raised on each change.
            this.RaisePropertyChanged(() => this.CanEditPersoonlijkeGegevens);
        }

        private bool UserCanEditPersoonlijkeGegevens()
        {
            // Requires an account with Role Leerling while connected, plus one of these: the
            // email, private email or mobile privilege, or the active-list privilege with loaded
            // data whose Persoon.IsAchttienJaar is true. E.g. a Leerling with only the active-list
            // privilege can edit when IsAchttienJaar is true, but not when it is false or the data
            // is not loaded yet.
            return this.UserAccount != null
                   && this.IsConnected
                   && this.UserAccount.Role == Role.Leerling
                   && (
                       this.UserAccount.HasPrivilege(DravaRel.Models.Entities.Accounts.PrivilegeName.OverPersoonLeerlingPersoonslijstEmail)
                       || this.UserAccount.HasPrivilege(DravaRel.Models.Entities.Accounts.PrivilegeName.OverPersoonLeerlingPersoonslijstEmailPrive)
                       || this.UserAccount.HasPrivilege(DravaRel.Models.Entities.Accounts.PrivilegeName.OverPersoonLeerlingPersoonslijstMobiel)
                       || (this.UserAccount.HasPrivilege(DravaRel.Models.Entities.Accounts.PrivilegeName.OverPersoonLeerlingSchermlijstPersoonslijstActief)
                           && this.PersoonlijkeGegevens != null
                           && this.PersoonlijkeGegevens.Persoon != null
                           && this.PersoonlijkeGegevens.Persoon.IsAchttienJaar)
                   );
        }

        private void OnMessageUpdate(LeerlingenPersoonlijkeGegevensProvider sender, Magister.Api.Model.PersoonlijkeGegevens args)
        {
            // Copies only these four values into the loaded object rather than replacing it, then
            // raises PersoonlijkeGegevens and UserAccount so bindings re-read them.
            this.PersoonlijkeGegevens.OudersMogenGegevensZien = args.OudersMogenGegevensZien;
            this.PersoonlijkeGegevens.Communicatie.Email = args.Communicatie.Email;
            this.PersoonlijkeGegevens.Communicatie.EmailPrive = args.Communicatie.EmailPrive;
            this.PersoonlijkeGegevens.Communicatie.Mobiel = args.Communicatie.Mobiel;

            this.RaisePropertyChanged(() => this.PersoonlijkeGegevens);
            this.RaisePropertyChanged(() => this.UserAccount);
        }

        private async Task GetPersoonlijkeGegevensAsync()
        {
            // Always fetches from Source.Webservice for the account's PersonId, then raises the
            // last-sync display.
            this.PersoonlijkeGegevens = await this.persoonlijkeGegevensProvider.GetPersoonlijkeGegevensAsync(Source.Webservice, this.UserAccount.PersonId);
            this.RaisePropertyChanged(() => this.LastSynchronizedDisplay);
        }

        private bool SameLeerling(Toestemming toestemming)
        {
            // Same test as the predicate in GetToestemming.
            return toestemming.IdPersoonLeerling == this.UserAccount.PersonId;
        }
    }
}
