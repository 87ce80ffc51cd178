/*
 * Details page for the selected child of a parent account. Initialize takes the active account and
 * fills everything from the cache. InitializeAsync then loads the child's personal details, plus
 * the education details and consents, from the web service in parallel, and ServiceCallHelper
 * handles any errors. Everywhere on this page the child is identified by HuidigKindPersoonId from
 * IUserContextService.
 */
namespace Magister.Core.ViewModels.Gegevens
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Magister.Api.Enum;
    using Magister.Api.Interface;
    using Magister.Api.Model;
    using Magister.Api.Model.Toestemmingen;
    using Magister.Api.Providers.Interfaces;
    using Magister.Core.Helper;
    using Magister.Core.Interfaces;

    public class KindGegevensOuderViewModel : GegevensViewModel
    {
        private readonly ILeerlingenPersoonlijkeGegevensOuderProvider persoonlijkeGegevensProvider;
        private readonly IUserContextService userContextService;

        private UserAccount userAccount;

        public KindGegevensOuderViewModel(
            IOpleidingenProvider opleidingenProvider,
            ILeerlingenPersoonlijkeGegevensOuderProvider persoonlijkeGegevensProvider,
            IMessengerService messengerService,
            IToestemmingenProvider toestemmingenProvider,
            IUserContextService userContextService)
            : base(opleidingenProvider, toestemmingenProvider, messengerService)
        {
            this.persoonlijkeGegevensProvider = persoonlijkeGegevensProvider ?? throw new ArgumentNullException(nameof(persoonlijkeGegevensProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
        }

        public UserAccount UserAccount
        {
            get => this.userAccount;

            private set
            {
                this.userAccount = value;
                this.OnPropertyChanged(nameof(this.UserAccount));
            }
        }

        public override void Initialize(object parameter)
        {
            this.UserAccount = this.UserAccountsProvider.GetActiveUserAccount();
            // TrimEnd removes the trailing space when RoepnaamKind is null or empty, leaving just
            // "Gegevens".
            this.PageTitle = $"Gegevens {this.userContextService.RoepnaamKind}".TrimEnd();

            this.GetOpleidingenAndToestemmingen(this.UserAccount);
            this.PersoonlijkeGegevens = this.persoonlijkeGegevensProvider.GetFromCache(this.userContextService.HuidigKindPersoonId);
        }

        public override async Task InitializeAsync(object parameter)
        {
            // Runs the synchronous cache load first if Initialize has not set the account yet.
            if (this.UserAccount == null)
            {
                this.Initialize(parameter);
            }

            // Both loads run at the same time, and the combined task is wrapped once, so a failure
            // in either one goes through the same handler.
            await ServiceCallHelper.HandleProviderCallExceptions(
                Task.WhenAll(
                    this.GetPersoonlijkeGegevensAsync(),
                    this.GetOpleidingenAndToestemmingenASync(this.UserAccount, this.userContextService.HuidigKindPersoonId)),
                this.DialogService,
                this.UserAccountsProvider,
                this.AuthenticateService,
                this.userContextService);
        }

        protected override Toestemming GetToestemming()
        {
            // Picks the first consent whose pupil id matches the current child. It is null when
            // there is no match or no consents are loaded, which disables the command.
            return this.Toestemmingen?.Items?.FirstOrDefault(toestemming => toestemming.IdPersoonLeerling == this.userContextService.HuidigKindPersoonId);
        }

        private async Task GetPersoonlijkeGegevensAsync()
        {
            // The result replaces the cached details; the setter raises nothing if the new value
            // equals the current one.
            this.PersoonlijkeGegevens = await this.persoonlijkeGegevensProvider.GetPersoonlijkeGegevensAsync(Source.Webservice, this.userContextService.HuidigKindPersoonId);
        }
    }
}
