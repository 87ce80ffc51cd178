/*
 * Base view model for a personal-details page. It holds the personal details, education details
 * and consent data for one account, and offers a command that opens the consent page. Subclasses
 * choose the relevant consent in GetToestemming and call one of the two loaders. Each loader first
 * records the account, then fills the education details and consents from the cache or from the
 * web service. Consents are read again from the cache each time the consents provider broadcasts
 * an update, until CleanUp unsubscribes.
 */
namespace Magister.Core.ViewModels.Gegevens
{
    using System;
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
    using Magister.Core.ViewModels.Base;
    using Xamarin.Forms;

    public abstract class GegevensViewModel : BaseViewModel
    {
        private readonly IOpleidingenProvider opleidingenProvider;
        private readonly IToestemmingenProvider toestemmingenProvider;
        private readonly IMessengerService messengerService;

        /// <summary>
        /// Account whose consents are loaded. It stays null until a loader runs, which keeps the
        /// command disabled and makes the cache reload do nothing.
        /// </summary>
        private UserAccount gegevensAccount;
        private PersoonlijkeGegevens persoonlijkeGegevens;
        private OpleidingGegevens opleidingGegevens;
        private Toestemmingen toestemmingen;
        private Command toestemmingCommand;

        protected GegevensViewModel(IOpleidingenProvider opleidingenProvider, IToestemmingenProvider toestemmingenProvider, IMessengerService messengerService)
        {
            this.opleidingenProvider = opleidingenProvider ?? throw new ArgumentNullException(nameof(opleidingenProvider));
            this.toestemmingenProvider = toestemmingenProvider ?? throw new ArgumentNullException(nameof(toestemmingenProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

            // Every update broadcast reads the consents for the current account from the cache
            // again.
            this.messengerService.Subscribe<IToestemmingenProvider>(this, ToestemmingenProvider.MESSAGE_TOESTEMMINGEN_UPDATED, sender => this.LoadToestemmingenFromCache());
        }

        public PersoonlijkeGegevens PersoonlijkeGegevens
        {
            get => this.persoonlijkeGegevens;

            set
            {
                // An equal value raises no notifications. A new value also announces
                // LastSynchronizedDisplay, which is computed from these details.
                if (Equals(this.persoonlijkeGegevens, value))
                {
                    return;
                }

                this.persoonlijkeGegevens = value;
                this.OnPropertyChanged(nameof(this.LastSynchronizedDisplay));
                this.OnPropertyChanged(nameof(this.PersoonlijkeGegevens));
            }
        }

        public OpleidingGegevens OpleidingGegevens
        {
            get => this.opleidingGegevens;

            private set
            {
                this.opleidingGegevens = value;
                this.OnPropertyChanged(nameof(this.OpleidingGegevens));
            }
        }

        public Toestemmingen Toestemmingen
        {
            get => this.toestemmingen;

            private set
            {
                this.toestemmingen = value;
                // Toestemming and HeeftToestemming are computed from this value, so they are
                // announced here and the command's CanExecute is re-evaluated; ?. covers a command
                // that has not been created yet.
                this.OnPropertyChanged(nameof(this.Toestemming));
                this.OnPropertyChanged(nameof(this.HeeftToestemming));
                this.OnPropertyChanged(nameof(this.Toestemmingen));
                this.toestemmingCommand?.ChangeCanExecute();
            }
        }

        public Toestemming Toestemming => this.GetToestemming();

        public bool HeeftToestemming => this.Toestemming != null;

        /// <summary>
        /// Created on first read. It navigates with a tuple of the consent, the account and true,
        /// and is enabled only while both the consent and the account are set.
        /// </summary>
        public ICommand ToestemmingCommand => this.toestemmingCommand ?? (this.toestemmingCommand = new Command(
            async () => await this.NavigationService.NavigateToPageAsync(Pages.Toestemming, (this.Toestemming, this.gegevensAccount, true)),
            () => this.Toestemming != null && this.gegevensAccount != null));

        /// <summary>
        /// When no details are loaded, it uses the current time while connected and
        /// DateTime.MinValue while offline.
        /// </summary>
        public DateTime LastSynchronized => this.PersoonlijkeGegevens?.LastSynchronized ?? (this.IsConnected ? DateTime.Now : DateTime.MinValue);

        public string LastSynchronizedDisplay => CalendarHelper.FormatLastSynchronized(this.LastSynchronized);

        protected abstract Toestemming GetToestemming();

        protected void GetOpleidingenAndToestemmingen(UserAccount account)
        {
            // The account is set before loading so that LoadToestemmingenFromCache and the command
            // can see it.
            this.gegevensAccount = account;
            this.OpleidingGegevens = this.opleidingenProvider.GetFromCache();
            this.LoadToestemmingenFromCache();
        }

        protected async Task GetOpleidingenAndToestemmingenASync(UserAccount account, int personId)
        {
            this.gegevensAccount = account;
            this.OpleidingGegevens = await this.opleidingenProvider.GetOpleidingsGegevensAsync(Source.Webservice, personId);
            // Consents are fetched for the account with the flag true, then read back from the
            // cache rather than taken from this call.
            await this.toestemmingenProvider.GetToestemmingVragen(account, true);
            this.LoadToestemmingenFromCache();
        }

        public override void CleanUp()
        {
            // Removes the subscription made in the constructor.
            this.messengerService.Unsubscribe<IToestemmingenProvider>(this, ToestemmingenProvider.MESSAGE_TOESTEMMINGEN_UPDATED);
            base.CleanUp();
        }

        private void LoadToestemmingenFromCache()
        {
            // Does nothing until a loader has set the account, so update messages that arrive
            // earlier are ignored.
            if (this.gegevensAccount != null)
            {
                this.Toestemmingen = this.toestemmingenProvider.GetCachedToestemmingen(this.gegevensAccount);
            }
        }
    }
}
