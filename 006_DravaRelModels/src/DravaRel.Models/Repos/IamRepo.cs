/*
 * Revokes a client's refresh token by first getting that client's discovery document, whose
 * RevocationEndpoint tells the proxy where to send the request. User info requests pass straight
 * to the proxy.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Proxies;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Services;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DravaRel.Models.Repos
{
    public class IamRepo : BaseRepo, IIamRepo
    {
        private readonly IIamProxy iamProxy;
        private readonly IWellKnownRepo wellKnownRepo;

        public IamRepo(
            IConnectivity connectivity,
            IObjectCache objectCache,
            IWellKnownRepo wellKnownRepo,
            IIamProxy iamProxy)
            : base(connectivity, objectCache)
        {
                if(wellKnownRepo == null) { throw new ArgumentNullException(nameof(wellKnownRepo)); }
                if(iamProxy == null) { throw new ArgumentNullException(nameof(iamProxy)); }

            this.wellKnownRepo = wellKnownRepo;
            this.iamProxy = iamProxy;
        }

        public async Task RevokeIAMConnection(string clientId, string refreshToken)
        {
            // The discovery document must be awaited first, because the revocation call needs its
            // RevocationEndpoint.
            DiscoveryDocument wellKnown = await wellKnownRepo.GetDiscoveryDocument(clientId, false);

            await iamProxy.RevokeToken(clientId, wellKnown.RevocationEndpoint, refreshToken);
        }

        public async Task<UserInfo> FetchUserInfo(string userInfoEndpoint)
        {
            // The endpoint comes from the caller, and the call bypasses the base class's Get.
            return await iamProxy.GetUserInfo(userInfoEndpoint);
        }
    }
}
