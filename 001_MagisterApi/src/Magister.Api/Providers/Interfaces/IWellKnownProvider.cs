/*
 * Declares a fetch of the discovery document for an authority URL and the resolution of a school
 * host Uri. The access token for that resolution is passed as a Func and is read only when the
 * implementation invokes it.
 */
using System;
using System.Threading.Tasks;
using Magister.Api.Model;
using DravaRel.Utils.Auth;

namespace Magister.Api.Providers.Interfaces {
    public interface IWellKnownProvider {
        Task<DiscoveryDocument> GetDiscoveryDocument(string authorityUrl);
        Task<Uri> GetZenSchoolHost(string authorityUrl, Func<string> getAccessTokenFunc);
    }
}
