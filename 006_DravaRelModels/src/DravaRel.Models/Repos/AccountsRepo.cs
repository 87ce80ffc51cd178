/*
 * Reads and writes the active user account in an object cache under one fixed key, and passes
 * account and settings requests to the accounts proxy. Settings come through the base repo's Get
 * in GetOrFetch mode, and each returned list is reduced to its Items.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Collections.Generic;
using System.Threading.Tasks;

using DravaRel.Models.Proxies;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities;
using DravaRel.Utils.Services;
using DravaRel.Utils;

namespace DravaRel.Models.Repos {
    public class AccountsRepo : BaseRepo, IAccountsRepo {
        const string ACTIVEUSERKEY = "api/account";
        readonly IAccountsProxy accountsProxy;

        public AccountsRepo (IConnectivity connectivity, IObjectCache objectCache, IAccountsProxy accountsProxy) :
            base (connectivity, objectCache) {
            // A null proxy fails at construction rather than at first use.
            this.accountsProxy = accountsProxy ?? throw new ArgumentNullException (nameof (accountsProxy));
        }

        public IObservable<UserAccount> GetActiveUserAccount () {
            // Any error from the cache read ends the stream with no value instead of passing the
            // error on.
            return ObjectCache.GetObject<UserAccount> (ACTIVEUSERKEY).Catch (Observable.Empty<UserAccount> ());
        }

        public async Task Save (UserAccount userAccount) {
            await ObjectCache.InsertObject (ACTIVEUSERKEY, userAccount);
            // Flush is awaited only after the insert completes, so the returned task finishes
            // after both steps.
            await ObjectCache.Flush ();
        }

        public void SetApiContext (UserAccount userAccount) {
            accountsProxy.SetApiContext (userAccount);
        }

        public Task<Account> GetUserAccount () => accountsProxy.GetAccountAsync ();

        public IObservable<IList<GroepInstellingen>> GetInstellingen () => this.Get (InstellingenEndpoint (), RepoGetType.GetOrFetch).Select (a => a.Items);

        internal Endpoint<ZenApiList<GroepInstellingen>> InstellingenEndpoint () => EndPoint< ZenApiList<GroepInstellingen>> ("api/m6/scherminstellingen", accountsProxy.GetInstellingen, DataRefresh.Normal);
    }
}
