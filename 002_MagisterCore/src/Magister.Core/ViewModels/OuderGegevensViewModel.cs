/*
 * Backs a page that shows a parent's personal details and lets them be edited. The constructor
 * subscribes to OuderPersoonlijkeGegevens messages, and UnHookEvents removes that subscription.
 * RefreshDataAsync loads the details into SelectedObject, and the edit command's availability is
 * re-checked after each load. Editing needs a connection, the Ouder role and one of two write
 * privileges. Incoming messages copy the changed contact fields into the details already on
 * screen.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Xamarin.Essentials;
using Magister.Core.Enums;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using DravaRel.Models.Entities.Accounts;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class OuderGegevensViewModel : BasisGegevensViewModel
    {
        private readonly IOuderPersoonlijkeGegevensProvider provider;
        private readonly IMessengerService messengerService;

        private ICommand editCommand;

        private Command manageAccountCommand;

        public bool CanEditPersoonlijkeGegevens => UserCanEditPersoonlijkeGegevens();

        /// <summary>
        /// The command parameter is ignored; the modal edit page gets the person id from
        /// SelectedObject. ChangeCanExecute calls in RefreshDataAsync make bound controls re-check
        /// the can-execute rule after SelectedObject changes.
        /// </summary>
        public ICommand EditCommand => editCommand ?? (editCommand = new Command<PersoonlijkeGegevens>(parameter =>
        {
            navigationService.NavigateToPageModalAsync(Pages.OuderGegevensEdit, SelectedObject.PersoonIdPersoonlijkeGegevens);
        }, parameter => SelectedObject != null && UserCanEditPersoonlijkeGegevens()));

        public ICommand ManageAccountCommand => manageAccountCommand ?? (manageAccountCommand = new Command(async () =>
        {
            // Asks authenticateService for the profile address of the current account and opens it
            // with Device.OpenUri.
            Device.OpenUri(await authenticateService.GetProfileUri(UserAccount));
        }));

        public OuderGegevensViewModel(IUserAccountsProvider userAccountsProvider, IOuderPersoonlijkeGegevensProvider ouderPersoonlijkeGegevensProvider, IMessengerService messengerService) : base(userAccountsProvider)
        {
            provider = ouderPersoonlijkeGegevensProvider ?? throw new ArgumentNullException(nameof(ouderPersoonlijkeGegevensProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

            PageTitle = ViewResourceStrings.MIJN_GEGEVENS;
            refreshTimeout = 5;

            // The subscription stays active until UnHookEvents is called.
            this.messengerService.Subscribe<OuderPersoonlijkeGegevensProvider, PersoonlijkeGegevens>(this, MessageType.OuderPersoonlijkeGegevens.ToString(), OnMessageUpdate);
        }

        #region implemented abstract members of ViewModel

        public void UnHookEvents()
        {
            messengerService.Unsubscribe<OuderPersoonlijkeGegevensProvider, PersoonlijkeGegevens>(this, MessageType.OuderPersoonlijkeGegevens.ToString());
        }

        public override void ConnectedChanged()
        {
            // CanEditPersoonlijkeGegevens depends on IsConnected, so bindings must re-read it when
            // connectivity changes.
            RaisePropertyChanged(nameof(CanEditPersoonlijkeGegevens));
        }

        public override async Task RefreshDataAsync()
        {
            var apiErrorResult = await TryApiCall(
                async () =>
                {
                    // The local copy is read first; the server is queried only when ShouldRefresh
                    // decides the local copy needs refreshing.
                    SelectedObject = await provider.GetPersoonlijkeGegevensAsync(Source.Local, UserContextService.MijnPersoonId);
                    ((Command)EditCommand).ChangeCanExecute();

                    if (ShouldRefresh(SelectedObject))
                    {
                        SelectedObject = await provider.GetPersoonlijkeGegevensAsync(Source.Server, UserContextService.MijnPersoonId);
                        ((Command)EditCommand).ChangeCanExecute();
                    }
                }, false);
            // Errors caught by TryApiCall are returned as a result and handled here, after the
            // load has finished.
            await HandleApiErrorResult(apiErrorResult);
        }

        public override Task GetDataExternalAsync()
        {
            return Task.CompletedTask;
        }

        #endregion implemented abstract members of ViewModel

        private bool UserCanEditPersoonlijkeGegevens()
        {
            // Either privilege is enough: a connected Ouder with write access only to
            // OuderLesdagShopperForm may edit, while any other role may not.
            return IsConnected &&
                   UserAccount.Role == Role.Ouder &&
                   (UserAccount.HasPrivilege(PrivilegeName.OuderEersteStapRegistratieVerzorging, AccessType.Write) || UserAccount.HasPrivilege(PrivilegeName.OuderLesdagShopperForm, AccessType.Write));
        }

        private void OnMessageUpdate(OuderPersoonlijkeGegevensProvider sender, PersoonlijkeGegevens args)
        {
            // Only the email and mobile number are copied, into the object already loaded. The
            // notifications that follow make bindings re-read both properties.
            SelectedObject.Communicatie.Email = args.Communicatie.Email;
            SelectedObject.Communicatie.Mobiel = args.Communicatie.Mobiel;

            RaisePropertyChanged(nameof(SelectedObject));
            RaisePropertyChanged(nameof(UserAccount));
        }
    }
}
