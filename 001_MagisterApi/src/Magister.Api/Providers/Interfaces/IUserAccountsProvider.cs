/*
 * Declares user-account storage and lookup. It covers the active account, including setting and
 * deactivating it, and the list of all accounts or of those for a person id and school host.
 * Further calls look up an account by tenant, uuid and person id or list children by tenant and
 * uuid, delete a main or child account, create or update accounts from user info and IAM tokens,
 * and remove tokens or update push handles.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.Model;
using DravaRel.Utils.Auth;

namespace Magister.Api.Providers.Interfaces
{
	public interface IUserAccountsProvider
	{
		UserAccount GetActiveUserAccount();

		List<UserAccount> GetUserAccounts();
		List<UserAccount> GetUserAccounts(int persoonId, string schoolHost);

		UserAccount GetSingleUserWithMaxIdFromPersonId(int fromUserAccountPersonId, string fromSchoolHost);

		void Delete(UserAccount hoofdAccount);
		void DeleteKindAccount(UserAccount kindAccount);

		UserAccount GetUserAccount(string tenantId, Guid uuId, int personId);

		void SetActiveUserAccount(UserAccount userAccount);
		void DeActivateActiveUserAccount();

        Task UpdateUserAccount(UserAccount userAccount);

        /// <summary>
        /// Returns a list rather than one account, so a single set of user info and tokens can
        /// produce several accounts.
        /// </summary>
        Task<List<UserAccount>> CreateOrUpdateUserAccount(UserInfo userInfo, IAMTokens iamTokens);

        Task UpdateUserAccountWhenRequiredAsync(UserAccount userAccount);

        void RemoveTokensFromAccounts(UserAccount hoofdAccount);

		bool HasActiveUserAccount();

		IEnumerable<UserAccount> GetKinderenFromCache(string tenantId, Guid uuid);

		Task UpdateOuderToestemmingBijKinderen(string tenantId, Guid uuid);

        void UpdatePnsHandle(UserAccount userAccount, string pnsHandle);

        void RemoveSavedPnsHandle(UserAccount userAccount);
    }
}
