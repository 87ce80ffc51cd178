/*
 * Declares the account contract. One property exposes the active UserAccount, and the other
 * members create, select, clear, save and update accounts, including pincode, failed pin attempts,
 * biometrics, hint flags and the last known app version.
 */
using DravaRel.Models.Entities.Accounts;
using DravaRel.Utils.Auth;
using System;
using System.Threading.Tasks;

namespace DravaRel.Models.Providers
{
    public interface IAccounts
    {
        UserAccount ActiveUserAccount { get; }
        /// <summary>
        /// Returns the new account synchronously, unlike the Task-based save and update members
        /// below.
        /// </summary>
        UserAccount CreateUserAccount(UserInfo userInfo, IAMTokens iamTokens, string pincode, bool biometricsEnabled);
        void ClearActiveUser();
        void SetActiveUser(UserAccount userAccount);
        Task Save(UserAccount account);
        Task RegisterFailedPinAttempt(UserAccount account);
        Task ResetFailedPinAttempts(UserAccount account);
        Task UpdateUserAccount(UserAccount userAccount);
        Task UpdatePincode(UserAccount account, string pincode);
        Task<Uri> GetProfileUri(UserAccount account);
        Task UpdateBiometricsEnabled(UserAccount account, bool biometricsEnabled);
        bool IsAccountUpToDate(UserAccount account);
        Task UpdateLastKnownAppVersion(UserAccount account);
        Task SetHintTypeShown(UserAccount account, HintTypesShown hintType);
    }
}
