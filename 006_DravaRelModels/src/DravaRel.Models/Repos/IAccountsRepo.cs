/*
 * Declares account storage and lookup: saving a UserAccount, emitting the active one, setting the
 * API context, and reading the Account and its settings.
 */
using DravaRel.Models.Entities.Accounts;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace DravaRel.Models.Repos
{
    public interface IAccountsRepo
    {
        Task Save(UserAccount userAccount);

        IObservable<UserAccount> GetActiveUserAccount();

        void SetApiContext(UserAccount userAccount);

        Task<Account> GetUserAccount();

        IObservable<IList<GroepInstellingen>> GetInstellingen();
    }
}
