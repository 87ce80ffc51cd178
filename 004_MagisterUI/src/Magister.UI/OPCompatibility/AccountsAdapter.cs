/*
 * Adapts an IUserAccountsProvider to the IAccounts interface. Reading ActiveUserAccount asks the
 * provider for its active account and copies that account's privileges into a newly built
 * UserAccount that holds one Groep. Apart from the provider, the class keeps no state, so each
 * read builds a new object that reflects the provider at that moment.
 */
using System;
using System.Threading.Tasks;
using Magister.Api.Providers.Interfaces;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Providers;
using DravaRel.Utils.Auth;

namespace Magister.UI.OPCompatibility
{
    public class AccountsAdapter: IAccounts
    {
        /// <summary>
        /// Source of the active account. It is set once in the constructor and is never null after
        /// that.
        /// </summary>
        private IUserAccountsProvider userAccountsProvider;

        public AccountsAdapter(IUserAccountsProvider userAccountsProvider)
        {
            // Rejecting null here lets the getter call the provider without checking it first.
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
        }
        
        public UserAccount ActiveUserAccount
        {
            get
            {
                // The result is not checked. If the provider returns null, the AddRange call below
                // throws a NullReferenceException.
                var activeAccount = userAccountsProvider.GetActiveUserAccount();

                // Only the privileges are carried over, through a single Groep. The other members
                // of the returned account keep whatever values their constructors give them.
                var acc = new UserAccount();
                var groep = new Groep();
                groep.Privileges.AddRange(activeAccount.Privileges);
                acc.Groepen.Add(groep);

                // The object is created on each read and never stored, so changes made to it are
                // not kept by this adapter.
                return acc;
            }
        }

        public void ClearActiveUser()
        {
            throw new NotImplementedException();
        }

        public UserAccount CreateUserAccount(UserInfo userInfo, IAMTokens iamTokens, string pincode, bool biometricsEnabled)
        {
            throw new NotImplementedException();
        }

        public Task<Uri> GetProfileUri(UserAccount account)
        {
            throw new NotImplementedException();
        }

        public bool IsAccountUpToDate(UserAccount account)
        {
            throw new NotImplementedException();
        }

        public Task RegisterFailedPinAttempt(UserAccount account)
        {
            throw new NotImplementedException();
        }

        public Task ResetFailedPinAttempts(UserAccount account)
        {
            throw new NotImplementedException();
        }

        public Task Save(UserAccount account)
        {
            throw new NotImplementedException();
        }

        public void SetActiveUser(UserAccount userAccount)
        {
            throw new NotImplementedException();
        }

        public Task SetHintTypeShown(UserAccount account, HintTypesShown hintType)
        {
            throw new NotImplementedException();
        }

        public Task UpdateBiometricsEnabled(UserAccount account, bool biometricsEnabled)
        {
            throw new NotImplementedException();
        }

        public Task UpdateLastKnownAppVersion(UserAccount account)
        {
            throw new NotImplementedException();
        }

        public Task UpdatePincode(UserAccount account, string pincode)
        {
            throw new NotImplementedException();
        }

        public Task UpdateUserAccount(UserAccount userAccount)
        {
            throw new NotImplementedException();
        }
    }
}
