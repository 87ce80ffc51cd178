using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.Model;
using Magister.Core.ViewModels.Accounts;
using Magister.Core.ViewModels.Base;
using DravaRel.Models.Entities.Accounts;
using UserAccount = Magister.Api.Model.UserAccount;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class HoofdMenuViewModel : BaseViewModel, IIsPresentedChanged
    {
        public const string ACTION_UITLOGGEN = "Uitloggen";

        private readonly IUserAccountsProvider userAccountsProvider;
        private readonly IUserContextService userContextService;
        private readonly IMessengerService messengerService;
        private readonly INavigationService navigationService;
        private readonly IAuthenticateService authenticateService;
        private readonly IDialogService dialogService;

        private UserAccount userAccount;
        private string menuSubText;

        public HoofdMenuViewModel(
            IUserAccountsProvider userAccountsProvider,
            IUserContextService userContextService,
            IMessengerService messengerService,
            INavigationService navigationService,
            IAuthenticateService authenticateService,
            IDialogService dialogService)
        {
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            this.navigationService = navigationService ?? throw new ArgumentNullException(nameof(navigationService));
            this.authenticateService = authenticateService ?? throw new ArgumentNullException(nameof(authenticateService));
            this.dialogService = dialogService ?? throw new ArgumentNullException(nameof(dialogService));

            PageTitle = "Magister";
            Collection = new ObservableCollection<HoofdMenuDetailViewModel>();
            MenuItemTapCommand = new Command<HoofdMenuDetailViewModel>(async item => await OpenMenuItem(item));
            GotoAccounts = new Command(async () => await navigationService.SetMainPageAsync(Pages.AllAccounts, null, true));

            messengerService.Subscribe<BaseAccountsViewModel>(this, BaseAccountsViewModel.ACTIVE_ACCOUNT_SELECTED, sender => LoadMenu());
            messengerService.Subscribe<UserAccountsProvider>(this, Magister.Api.Providers.UserAccountsProvider.MESSAGE_ACCOUNT_CREATED_OR_UPDATED, sender => LoadMenu());

            LoadMenu();
        }

        public ObservableCollection<HoofdMenuDetailViewModel> Collection { get; }

        public ICommand MenuItemTapCommand { get; }

        public ICommand GotoAccounts { get; }

        public UserAccount UserAccount
        {
            get => userAccount;
            private set
            {
                userAccount = value;
                OnPropertyChanged(nameof(UserAccount));
            }
        }

        public string MenuSubText
        {
            get => menuSubText;
            private set
            {
                if (string.Equals(menuSubText, value, StringComparison.Ordinal))
                {
                    return;
                }

                menuSubText = value;
                OnPropertyChanged(nameof(MenuSubText));
            }
        }

        public override void Initialize(object parameter)
        {
            LoadMenu();
        }

        public async void IsPresentedChanged(object sender, EventArgs e)
        {
            LoadMenu();

            if (UserAccount == null || !IsConnected)
            {
                return;
            }

            await ServiceCallHelper.HandleProviderCallExceptions(userAccountsProvider.UpdateUserAccountWhenRequiredAsync(UserAccount), dialogService, userAccountsProvider, authenticateService, userContextService);
            LoadMenu();
        }

        public override void CleanUp()
        {
            messengerService.Unsubscribe<BaseAccountsViewModel>(this, BaseAccountsViewModel.ACTIVE_ACCOUNT_SELECTED);
            messengerService.Unsubscribe<UserAccountsProvider>(this, Magister.Api.Providers.UserAccountsProvider.MESSAGE_ACCOUNT_CREATED_OR_UPDATED);
            base.CleanUp();
        }

        private void LoadMenu()
        {
            UserAccount = userAccountsProvider.GetActiveUserAccount();
            Collection.Clear();

            if (UserAccount == null)
            {
                MenuSubText = string.Empty;
                return;
            }

            MenuSubText = UserAccount.IsOuderAccount && UserAccount.Kind != null
                ? $"Ouder van {UserAccount.Kind.VolledigeNaam}"
                : UserAccount.TenantName;

            var ouder = UserAccount.IsOuderAccount;
            var items = new[]
            {
                Item("Agenda", Pages.Agenda, PrivilegeName.Afspraken),
                Item("Huiswerk", Pages.HuiswerkOverzicht, PrivilegeName.Afspraken),
                Item("Berichten", Pages.BerichtMappen, PrivilegeName.Berichten, (SelectionMode.Default, true)),
                Item("Cijfers", Pages.LaatsteCijferOverzicht, PrivilegeName.Cijfers),
                Item("Afwezigheid", Pages.Afwezigheid, PrivilegeName.Absenties),
                Item("Opdrachten", Pages.Opdrachten, PrivilegeName.EloOpdracht),
                Item("Studiewijzers", Pages.Studiewijzers, PrivilegeName.Studiewijzers),
                Item("Leermiddelen", Pages.Leermiddelen, PrivilegeName.DigitaalLesmateriaal),
                Item("Bronnen", Pages.Bronnen, PrivilegeName.Bronnen, ((Bron) null, "Bronnen")),
                ouder ? Item("Ouderavonden", Pages.Ouderavonden, PrivilegeName.Unknown) : null,
                ouder ? Item("Mijn gegevens", Pages.MijnGegevensOuder, PrivilegeName.Unknown) : Item("Mijn gegevens", Pages.MijnGegevensLeerling, PrivilegeName.Unknown),
                ouder ? Item($"Gegevens {UserAccount.Kind?.Roepnaam}".TrimEnd(), Pages.MijnKindGegevens, PrivilegeName.Unknown) : null,
                Item("Thema's", Pages.Themas, PrivilegeName.Unknown),
                Item("Over deze app", Pages.OverDezeApp, PrivilegeName.Unknown),
#if DEBUG
                Item("Debug", Pages.DebugSettings, PrivilegeName.Unknown),
#endif
                new HoofdMenuDetailViewModel { Omschrijving = "Uitloggen", Action = ACTION_UITLOGGEN }
            };

            var id = 0;
            foreach (var item in items.Where(i => i != null && (i.Privilege == PrivilegeName.Unknown || UserAccount.HasPrivilege(i.Privilege))))
            {
                item.Id = id++;
                Collection.Add(item);
            }
        }

        private static HoofdMenuDetailViewModel Item(string omschrijving, Pages target, PrivilegeName privilege, object parameter = null)
        {
            return new HoofdMenuDetailViewModel { Omschrijving = omschrijving, Target = target, Privilege = privilege, TargetParameter = parameter };
        }

        private async Task OpenMenuItem(HoofdMenuDetailViewModel item)
        {
            if (item == null)
            {
                return;
            }

            if (item.Action == ACTION_UITLOGGEN)
            {
                if (UserAccount != null && await dialogService.ShowDialogAsync("Uitloggen", $"Wil je {UserAccount.Naam} uitloggen?", "Uitloggen", "Annuleren"))
                {
                    await ServiceCallHelper.HandleProviderCallExceptions(authenticateService.Logout(UserAccount), dialogService, userAccountsProvider, authenticateService, userContextService);
                }

                return;
            }

            await navigationService.CreateOrUpdateFlyoutPageAsync(item.Target, item.TargetParameter);
        }
    }
}
