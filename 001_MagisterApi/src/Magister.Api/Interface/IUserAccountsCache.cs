/*
 * Declares the in-memory set of user accounts: the full list and an ordered view, the active
 * account, insert or replace, delete and save by device id, and lookups by user name and school
 * host, by tenant, uuid and person id, or a child account under a parent account. Token methods
 * check or refresh the token of one account or of the active one, either as observables or as
 * task-producing delegates.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using Magister.Api.Model;
using DravaRel.Utils.Auth;

namespace Magister.Api.Interface
{
    public interface IUserAccountsCache
    {
        List<UserAccount> Accounts { get; }
        IEnumerable<UserAccount> AccountsOrdered { get; }
        UserAccount ActiveUserAccount { get; }

        void InsertOrReplace(UserAccount userAccount);
        void DeleteUserAccount(UserAccount userAccount);
        void ReInitActiveUserAccount();
        void Save(Guid deviceId);

        void SaveTokensToVerwanteAccounts(UserAccount userAccount, IAMTokens iamTokens);

        IObservable<Unit> EnsureValidToken(UserAccount account);
        IObservable<Unit> ActiveUserEnsureValidToken();
        /// <summary>
        /// A Func&lt;Task&gt; starts no refresh when it is created; the work begins only when the
        /// caller invokes the delegate.
        /// </summary>
        Func<System.Threading.Tasks.Task> CreateActiveUserRefreshAccessTokenFunc();
        Func<System.Threading.Tasks.Task> CreateRefreshAccessTokenFunc(UserAccount account);
        System.Threading.Tasks.Task RefreshAccessToken(UserAccount account);

        bool HasUserAccounts();

        UserAccount ExistingUserAccount(string gebruikersnaam, Uri schoolHost);

        IEnumerable<UserAccount> GetVerwanteAccounts(UserAccount account);

        UserAccount GetUserAccount(string tenantId, Guid uuId, int personId);

        UserAccount GetExistingKindAccount(Persoon kind, UserAccount ouderAccount);
    }
}
