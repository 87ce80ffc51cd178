/*
 * Exposes facts about the active user account. Each property reads the account again from
 * IUserAccountsProvider on every access, so a user switch shows up immediately. When there is no
 * active account, the values fall back to 0, Guid.Empty, Role.None, null or false, and the token
 * counts as expired.
 */
using System;
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using DravaRel.Models.Entities.Accounts;
using UserAccount = Magister.Api.Model.UserAccount;

namespace Magister.Core.Services
{
    public class UserContextService : IUserContextService
    {
        private readonly IUserAccountsProvider userAccountsProvider;

        public UserContextService(IUserAccountsProvider userAccountsProvider)
        {
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
        }

        /// <summary>
        /// Not cached: each property calls GetActiveUserAccount again.
        /// </summary>
        private UserAccount Account => userAccountsProvider.GetActiveUserAccount();

        public int MijnPersoonId => Account?.PersonId ?? 0;

        public int HuidigKindPersoonId
        {
            get
            {
                var account = Account;
                if (account == null)
                {
                    return 0;
                }

                // For a parent with a child attached this is the child's id. In every other case,
                // including a parent without a child, it is the account's own PersonId.
                return account.Role == Role.Ouder && account.Kind != null ? account.Kind.Id : account.PersonId;
            }
        }

        public string TenantId => Account?.TenantId;

        public Guid AccountId => Account?.Id ?? Guid.Empty;

        public Role Rol => Account?.Role ?? Role.None;

        /// <summary>
        /// Falls back to the account's own name when no child is attached.
        /// </summary>
        public string RoepnaamKind => Account?.Kind?.Roepnaam ?? Account?.Naam;

        public Guid Id => Account?.Id ?? Guid.Empty;

        public string IAMAccessToken => Account?.IAMAccessToken;

        /// <summary>
        /// The delegate looks up the active account when it is invoked, so it follows user switches
        /// made after it was handed out.
        /// </summary>
        public Func<string> IAMAccessTokenF => () => Account?.IAMAccessToken;

        /// <summary>
        /// With no active account the token is treated as expired.
        /// </summary>
        public bool IsIamTokenExpired(DateTime pointInTime) => Account?.IsIamTokenExpired(pointInTime) ?? true;

        public string SchoolHost => Account?.SchoolHost;

        public LOUserInfo UserInfo
        {
            get
            {
                var account = Account;
                return account == null ? null : new LOUserInfo(account);
            }
        }

        public Guid UuId => Account?.UuId ?? Guid.Empty;

        public bool HasPrivilege(PrivilegeName name, AccessType type) => Account?.HasPrivilege(name, type) ?? false;
    }
}
