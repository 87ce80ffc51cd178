/*
 * Registers the device's push-notification handle with the school server for the active account.
 * RegisterCurrentUser skips missing or logged-out accounts, blank handles, and a handle already
 * registered within the last day. Otherwise it makes sure the access token is valid and calls
 * RegisterUser. RegisterUser sends a device-installation PUT and, once that succeeds, records the
 * handle on the account.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Core.Interfaces;
using Xamarin.Forms;

namespace Magister.Core.Services
{
    public class RemoteNotificationRegistrationService : IRemoteNotificationRegistrationService
    {
        private readonly IUserAccountsProvider userAccountsProvider;
        private readonly IUserAccountsCache userAccountsCache;
        private readonly IRequestProvider requestProvider;

        public RemoteNotificationRegistrationService(IUserAccountsProvider userAccountsProvider, IUserAccountsCache userAccountsCache, IRequestProvider requestProvider)
        {
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.userAccountsCache = userAccountsCache ?? throw new ArgumentNullException(nameof(userAccountsCache));
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
        }

        public async Task RegisterCurrentUser(string pnsHandle)
        {
            var account = userAccountsProvider.GetActiveUserAccount();
            if (account == null || account.IsUitgelogd || string.IsNullOrWhiteSpace(pnsHandle))
            {
                return;
            }

            // The same handle is not sent again within 24 local hours of the last registration,
            // while a different handle is always sent. A registration yesterday at 09:00 is
            // skipped today at 08:00 and repeated at 10:00.
            if (account.LastRegisteredPnsHandle == pnsHandle && account.LastNotificationRegistration.AddDays(1) > DateTime.Now)
            {
                return;
            }

            // The access token is read from the account only after EnsureValidToken, so a
            // refreshed token is the one that gets sent.
            await userAccountsCache.EnsureValidToken(account);
            await RegisterUser(account, pnsHandle, account.SchoolHost, account.IAMAccessToken);
        }

        public async Task RegisterUser(UserAccount userAccount, string pnsHandle, string host, string iamtoken)
        {
            if (userAccount == null)
            {
                throw new ArgumentNullException(nameof(userAccount));
            }

            // Uses the account the provider returns for this person id and school host, or the
            // given account if there is none; that account's Id becomes the installation id.
            var installationAccount = userAccountsProvider.GetSingleUserWithMaxIdFromPersonId(userAccount.PersonId, userAccount.SchoolHost) ?? userAccount;
            var installationId = installationAccount.Id.ToString();
            // Platform is "apns" on iOS and "fcm" on every other runtime platform.
            var installation = new DeviceInstallationPutDto
            {
                InstallationId = installationId,
                Handle = pnsHandle,
                Platform = Device.RuntimePlatform == Device.iOS ? "apns" : "fcm"
            };

            // The host and token come from the arguments, not from the account; the token is
            // wrapped in a delegate that returns the given string.
            await requestProvider.PutAsync<HttpResponseMessage>(host, EndPoints.PutRegisterAzureSubscription(installationId), () => iamtoken, installation);
            // The handle is recorded only after the PUT returns without throwing, so a failed
            // request leaves the old handle and the next call sends again.
            userAccountsProvider.UpdatePnsHandle(userAccount, pnsHandle);
        }
    }
}
