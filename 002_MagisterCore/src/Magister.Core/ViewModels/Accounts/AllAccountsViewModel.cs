/*
 * Backs the top-level accounts page: it lists one entry per distinct PersonId and SchoolHost pair
 * from the cached user accounts and keeps that list in step with the provider's create/update and
 * delete messages. A tapped ouder account either logs in again or opens the KinderenAccounts page,
 * and any other account goes through the base sign-in path. Adding an account runs the
 * authentication login behind a command that is disabled while IsRefreshing is set. Deleting goes
 * through the composition provider and then drops the entry locally. LastSynchronized is
 * recomputed from the listed entries after each refill.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Xamarin.Forms;

using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.Helper;
using Magister.Core.Mapper;
using DravaRel.ViewModels;
using IApplication = Magister.Api.Interface.IApplication;

namespace Magister.Core.ViewModels.Accounts
{
    public class AllAccountsViewModel : BaseAccountsViewModel
    {
        private readonly IAccountsCompositionProvider accountsCompositionProvider;
        private ObservableCollection<AccountsViewModel> accountCollection;

        public AllAccountsViewModel(IApplication application, IUserContextService userContextService, IUserAccountsProvider userAccountsProvider, IAppSettings appSettings, IRemoteNotificationRegistrationService remoteNotificationRegService, IAccountsCompositionProvider accountsCompositionProvider, IMessengerService messengerService)
            : base(application, userContextService, userAccountsProvider, appSettings, remoteNotificationRegService, messengerService)
        {
            this.accountsCompositionProvider = accountsCompositionProvider ?? throw new ArgumentNullException(nameof(accountsCompositionProvider));
            
            PageTitle = "Accounts";
            AccountCollection = new ObservableCollection<AccountsViewModel>();

            // The subscriptions are made in the constructor, so provider messages refill the list
            // from then on. A create or update also recomputes the sync date, while a delete only
            // refills the list.
            messengerService.Subscribe<UserAccountsProvider>(this, Magister.Api.Providers.UserAccountsProvider.MESSAGE_ACCOUNT_CREATED_OR_UPDATED, sender =>
            {
                NavigateFromCreateOrUpdateMessage();
            });
            messengerService.Subscribe<UserAccountsProvider>(this, Magister.Api.Providers.UserAccountsProvider.MESSAGE_ACCOUNT_DELETED, sender =>
            {
                FillCollectionFromCache();
            });
        }

        public ObservableCollection<AccountsViewModel> AccountCollection
        {
            get { return accountCollection; }
            set
            {
                // Assigning the same instance again returns early, so no change notification is
                // raised.
                if (Equals(AccountCollection, value))
                    return;

                accountCollection = value;
                OnPropertyChanged(nameof(AccountCollection));
            }
        }

        public ICommand DeleteAccountCommand
        {
            get
            {
                return Commands.GetLogCommand<object>(
                    async parameter =>
                    {
                        // The command parameter must be an AccountsViewModel; any other type makes
                        // this cast throw InvalidCastException.
                        var accountsViewModel = (AccountsViewModel)parameter;
                        await DeleteUserAccount(accountsViewModel);
                    },
                    null,
                    "DeleteAccountCommand");
            }
        }

        #region User Authentication

        protected override async Task UseAccount(AccountsViewModel accountsViewModel)
        {
            if (accountsViewModel == null)
            {
                throw new ArgumentNullException(nameof(accountsViewModel));
            }
            // Ouder accounts never reach the base sign-in; NavigateOuderAccount either starts a
            // new login or opens the children page.
            if (accountsViewModel.IsOuderAccount)
            {
                await NavigateOuderAccount(accountsViewModel);
                return;
            }
            await base.UseAccount(accountsViewModel);
        }

        #endregion

        #region Initialization

        public override void Initialize(object parameter)
        {
            // SetSyncDate has to run after the fill, because it takes the maximum LastSyncDate of
            // the entries that were just added.
            base.Initialize(parameter);
            FillCollectionFromCache();
            SetSyncDate();
        }

        public override async Task InitializeAsync(object parameter)
        {
            // With no accounts in the list, the login flow starts straight away. Otherwise, if the
            // navigation parameter is an ouder UserAccount, the page moves on to that account's
            // children page with it mapped to a view model.
            if (AccountCollection.Count == 0)
            {
                AddAccountCommand.Execute(null);
            }
            else if (AccountCollection.Count != 0)
            {
                if ((parameter as UserAccount)?.IsOuderAccount == true)
                {
                    await NavigationService.NavigateToPageAsync(Pages.KinderenAccounts, ViewModelMapper.ToViewModel(parameter as UserAccount));
                }
            }
        }

        #endregion

        #region Commands
        
        private Command addAccountDeleteCommand;

        public Command AddAccountCommand
        {
            get
            {
                // Created on first access and cached in addAccountDeleteCommand. The canExecute
                // delegate returns !IsRefreshing, so calling ChangeCanExecute after each change of
                // IsRefreshing disables the command while login runs and enables it again
                // afterwards.
                return addAccountDeleteCommand ?? (addAccountDeleteCommand = new Command(async () =>
                {
                    LogCommand("AddAccountCommand");
                    IsRefreshing = true;
                    AddAccountCommand.ChangeCanExecute();

                    await ServiceCallHelper.HandleProviderCallExceptions(
                            AuthenticateService.Login(),
                            DialogService,
                            UserAccountsProvider,
                            AuthenticateService,
                            userContextService);

                    IsRefreshing = false;
                    AddAccountCommand.ChangeCanExecute();
                }, () => !IsRefreshing));
            }
        }
        #endregion

        #region State Changes

        /// <summary>
        /// Sets IsBusy and IsRefreshing for the duration of the delete. The account is looked up by
        /// Id in the provider's list; FirstOrDefault yields null when no account has that Id, and
        /// that value is passed on to DeleteAccountAsync.
        /// </summary>
        private async Task DeleteUserAccount(AccountsViewModel accountsViewModel)
        {
            if (accountsViewModel == null)
            {
                throw new ArgumentNullException(nameof(accountsViewModel));
            }
            IsBusy = true;
            IsRefreshing = IsBusy;

            var account = userAccountsProvider.GetUserAccounts().FirstOrDefault(a => a.Id == accountsViewModel.Id);
            await accountsCompositionProvider.DeleteAccountAsync(account);
            // The entry is removed locally only after the provider delete completes. A delete
            // message from the provider also triggers a full refill from the cache.
            AccountCollection.Remove(accountsViewModel);
            IsBusy = false;
            IsRefreshing = IsBusy;
        }

        #endregion

        #region Helpers

        private void FillCollectionFromCache()
        {
            AccountCollection.Clear();

            var distinctAccounts = GetAccountsFromCache();

            FillCollection(distinctAccounts);
        }

        /// <summary>
        /// Deduplicates on the pair (PersonId, SchoolHost). Anonymous types compare by value, so
        /// Distinct keeps one key per pair, and for each key the first matching account in provider
        /// order is kept. Example: A(12,"x"), B(12,"x") and C(12,"y") give the keys (12,"x") and
        /// (12,"y"), and the result is A and C.
        /// </summary>
        private System.Collections.Generic.IEnumerable<UserAccount> GetAccountsFromCache()
        {
            var accounts = userAccountsProvider.GetUserAccounts();
            
            var distinctKeys = accounts.Select(ac => new { PersonId = ac.PersonId, SchoolHost = ac.SchoolHost}).Distinct().ToList();

            var distinctAccounts = distinctKeys.Select(persoon => accounts.FirstOrDefault(a =>
                                        a.PersonId == persoon.PersonId &&
                                        a.SchoolHost == persoon.SchoolHost)).ToList();
            return distinctAccounts;
        }

        /// <summary>
        /// Appends without clearing first; FillCollectionFromCache clears the list before calling
        /// this.
        /// </summary>
        private void FillCollection(System.Collections.Generic.IEnumerable<UserAccount> distinctAccounts)
        {
            foreach (var account in distinctAccounts)
            {
                AccountCollection.Add(ViewModelMapper.ToViewModel(account));
            }
        }

        private void NavigateFromCreateOrUpdateMessage()
        {

            FillCollectionFromCache();
            SetSyncDate();
        }

        /// <summary>
        /// Takes the most recent LastSyncDate among the listed entries, and DateTime.MinValue when
        /// the list is empty. Example: entries synced at 09:00 and 11:30 give 11:30.
        /// </summary>
        private void SetSyncDate()
        {
            if (AccountCollection.Any())
            {
                LastSynchronized = AccountCollection.Max(vm => vm.LastSyncDate);
                return;
            }

            LastSynchronized = DateTime.MinValue;
        }

        private async Task NavigateOuderAccount(AccountsViewModel accountsViewModel)
        {
            // A logged-out ouder account has to sign in again first. Otherwise the same
            // AccountsViewModel is passed to KinderenAccounts, whose Initialize requires that
            // type.
            if (accountsViewModel.IsUitgelogd)
            {
                await GotoLogin(accountsViewModel);
            }
            else
            {
                await NavigationService.NavigateToPageAsync(Pages.KinderenAccounts, accountsViewModel);
            }
        }

        #endregion
    }
}
