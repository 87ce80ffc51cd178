/*
 * Backs the page that lists an ouder account's children. Initialize takes that account's
 * AccountsViewModel, and the children are read from the provider's cache by its TenantId and Uuid
 * and wrapped as kind view models. InitializeAsync and pull-to-refresh call
 * UpdateOuderToestemmingBijKinderen when online and signed in, then re-raise each child's kind
 * properties so bound values refresh. Provider messages keep the list current: a create or update
 * refills it from the cache, and a delete shows an alert naming the removed children, deletes them
 * from the provider and refills. Selecting a child goes ahead only when ZichtbaarVoorOuder is set.
 */
using DravaRel.ViewModels;
using IApplication = Magister.Api.Interface.IApplication;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

using Magister.Core.Mapper;
using Magister.Api.Exceptions;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Api.Helper;

namespace Magister.Core.ViewModels.Accounts
{
    public class KinderenAccountViewModel : BaseAccountsViewModel
    {
        private AccountsViewModel currentAccountsViewModel;
        private ObservableCollection<AccountsViewModel> kinderenCollection;

        public KinderenAccountViewModel(IApplication application, IUserContextService userContextService, IUserAccountsProvider userAccountsProvider,
            IAppSettings appSettings, IRemoteNotificationRegistrationService remoteNotificationRegService, IMessengerService messengerService)
            : base(application, userContextService, userAccountsProvider, appSettings, remoteNotificationRegService, messengerService)
        {
            KinderenCollection = new ObservableCollection<AccountsViewModel>();

            // The delete subscription uses the two-type-argument form because that message carries
            // the list of removed child accounts.
            this.messengerService.Subscribe<UserAccountsProvider>(this, Magister.Api.Providers.UserAccountsProvider.MESSAGE_ACCOUNT_CREATED_OR_UPDATED, OnAccountCreatedOrUpdatedMessage);
            this.messengerService.Subscribe<UserAccountsProvider, List<UserAccount>>(this, Magister.Api.Providers.UserAccountsProvider.MESSAGE_ACCOUNT_DELETED, async (s, k) => await OnAccountDeletedMessage(s, k));
        }

        #region Properties

        public ObservableCollection<AccountsViewModel> KinderenCollection
        {
            get { return kinderenCollection; }
            set
            {
                if (Equals(KinderenCollection, value))
                    return;

                kinderenCollection = value;
                OnPropertyChanged(nameof(KinderenCollection));
            }
        }

        #endregion

        public override void CleanUp()
        {
            // Both keys are unsubscribed with the same type arguments used to subscribe, so the
            // messenger can match the registrations.
            messengerService.Unsubscribe<UserAccountsProvider>(this, Magister.Api.Providers.UserAccountsProvider.MESSAGE_ACCOUNT_CREATED_OR_UPDATED);
            messengerService.Unsubscribe<UserAccountsProvider, List<UserAccount>>(this, Magister.Api.Providers.UserAccountsProvider.MESSAGE_ACCOUNT_DELETED);
        }

        public override void Initialize(object parameter)
        {
            var accountsViewModel = parameter as AccountsViewModel;
            // The parameter must be an AccountsViewModel; null or any other type throws
            // ArgumentNullException named "parameter".
            if(accountsViewModel == null)
            {
                throw new System.ArgumentNullException("parameter");
            }

            // Stored before FillKinderenCollectionFromCache, which reads its TenantId and Uuid.
            // GetAccountsAsync later fetches data for this same account.
            currentAccountsViewModel = accountsViewModel;
            PageTitle = accountsViewModel.Naam;
            LogTitle = "Kinderen Accounts";
            FillKinderenCollectionFromCache();
        }

        public override async Task InitializeAsync(object parameter)
        {
            // Uses the same navigation parameter that Initialize checked.
            var accountsViewModel = parameter as AccountsViewModel;
            await FetchData(accountsViewModel);
        }

        #region AccountsMessages

        internal void OnAccountCreatedOrUpdatedMessage(object sender)
        {
            FillKinderenCollectionFromCache();
        }

        internal async Task OnAccountDeletedMessage(object sender, List<UserAccount> kinderen)
        {
            // The child names are joined with ", ", so children A and B give "A, B". Exactly one
            // child selects the singular text and any other count selects the plural one, so an
            // empty list shows the plural text with no names.
            var namen = string.Join(", ", kinderen.Select(item => item.Kind.Roepnaam));
            if (kinderen.Count == 1) // enkelvoudig
            {
                await DialogService.ShowAlertAsync(ViewModelResourceStrings.ALERT_DIALOG_TITLE_DEFAULT, GetAccountVerwijderMessage(ViewModelResourceStrings.ALERT_KINDACCOUNT_VERWIJDEREN, namen));
            }
            else // meervoudig
            {
                await DialogService.ShowAlertAsync(ViewModelResourceStrings.ALERT_DIALOG_TITLE_DEFAULT, GetAccountVerwijderMessage(ViewModelResourceStrings.ALERT_KINDACCOUNTS_VERWIJDEREN, namen));
            }

            // Each child is deleted from the provider only after the alert task has completed, and
            // the list is refilled from the cache after the last one.
            for (int i = 0, l = kinderen.Count; i < l; i++)
            { 
                userAccountsProvider.DeleteKindAccount(kinderen[i]);
            }

            FillKinderenCollectionFromCache();
        }

        private string GetAccountVerwijderMessage(string text, string namen)
        {
            // Inserts namen into the resource text with string.Format.
            return string.Format(text, namen);
        }


        #endregion

        #region User Authentication

        protected override async Task UseAccount(AccountsViewModel accountsViewModel)
        {
            if (accountsViewModel == null)
            {
                throw new System.ArgumentNullException(nameof(accountsViewModel));
            }
            // Only children with ZichtbaarVoorOuder go through the base sign-in. For the others an
            // alert built from the child's name is shown and nothing else happens.
            if (accountsViewModel.ZichtbaarVoorOuder)
            {
                await base.UseAccount(accountsViewModel);
            }
            else
            {
                var message = DialogMessageTextHelper.GetOuderGeenToestemmingText(accountsViewModel.Naam);
                await DialogService.ShowAlertAsync(ViewModelResourceStrings.ALERT_DIALOG_TITLE_DEFAULT, message);
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Pull-to-refresh path. It fetches again for the ouder account stored at Initialize, then
        /// clears IsPulledToRefresh so the pull indicator resets.
        /// </summary>
        protected override async Task GetAccountsAsync()
        {
            IsBusy = true;
            await FetchData(currentAccountsViewModel);
            IsBusy = false;
            IsPulledToRefresh = false;
        }

        #endregion

        private void FillKinderenCollectionFromCache()
        {
            // ToList takes a snapshot of the cached children, and ToKindViewModel wraps each one
            // so Naam and PersonId come from its Kind record.
            var accounts = userAccountsProvider.GetKinderenFromCache(currentAccountsViewModel.TenantId, currentAccountsViewModel.Uuid).ToList();

            var accountsViewModels = accounts.Select(ViewModelMapper.ToKindViewModel);
            FillKinderenCollection(accountsViewModels);

            SetSyncDate();
        }

        private void FillKinderenCollection(System.Collections.Generic.IEnumerable<AccountsViewModel> accountsViewModels)
        {
            // Clears the list first, so each fill replaces the entries instead of appending to
            // them.
            KinderenCollection.Clear();
            foreach (var accountsViewModel in accountsViewModels)
            {
                KinderenCollection.Add(accountsViewModel);
            }
        }

        private async Task FetchData(AccountsViewModel accountsViewModel)
        {
            await UpdateOuderToestemmingAsync(accountsViewModel);
            SetSyncDate();
        }

        private async Task UpdateOuderToestemmingAsync(AccountsViewModel accountsViewModel)
        {
            try 
            {
                // The server update runs only when online and the ouder account is not logged out.
                // In both cases the kind properties are raised again, so the view rereads the
                // values from the accounts.
                if (IsConnected && !accountsViewModel.IsUitgelogd)
                {
                    await userAccountsProvider.UpdateOuderToestemmingBijKinderen(accountsViewModel.TenantId, accountsViewModel.Uuid);
                }

                KinderenCollection.ToList().ForEach(x => x.RaiseKindPropertiesChanged());
            }
            catch(OngeldigeSessieException)
            {
                // An invalid session removes the tokens from the ouder account and then leaves the
                // page.
                userAccountsProvider.RemoveTokensFromAccounts(GetOuderAccount(accountsViewModel));
                await NavigationService.NavigateBackAsync();
            }
            catch (GeenToegangMagisterException)
            {
                // A no-access error logs the ouder account off through ServiceCallHelper.
                await ServiceCallHelper.LogOffUser(DialogService, GetOuderAccount(accountsViewModel));
            }
            catch (System.Exception ex)
            {
                // Any other failure is logged with its message and a default alert is shown; the
                // exception is not rethrown.
                Logger.TrackEvent("UpdateOuderToestemming - Failed", new Dictionary<string, string>{ { "Exception", ex.Message } });
                await DialogService.ShowAlertAsync();
            }
        }
        
        private Api.Model.UserAccount GetOuderAccount(AccountsViewModel accountsViewModel)
        {
            // The ouder account is matched on both TenantId and Uuid; the first match is returned,
            // or null if there is none.
            return userAccountsProvider.GetUserAccounts().FirstOrDefault(oa => accountsViewModel.TenantId == oa.TenantId && oa.UuId == accountsViewModel.Uuid);
        }
        private void SetSyncDate()
        {
            // Takes the latest LastSyncDate among the children, and DateTime.MinValue when there
            // are none.
            if (KinderenCollection.Any())
            {
                LastSynchronized = KinderenCollection.Max(vm => vm.LastSyncDate);
                return;
            }
            
            LastSynchronized = System.DateTime.MinValue;
        }
    }
}
