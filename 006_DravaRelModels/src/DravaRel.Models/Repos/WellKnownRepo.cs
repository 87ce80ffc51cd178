/*
 * Loads the OpenID discovery document and the web host metadata through the proxy. Both go through
 * the base repo's Get with the slowest refresh setting, and forceFetch is turned into the fetch
 * mode. Request URLs are built from the configured authority and domain.
 */
using System;
using System.Reactive.Linq;
using DravaRel.Models.Config;
using DravaRel.Models.Entities;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Models.Repos.Links;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Services;

namespace DravaRel.Models.Repos {
  public class WellKnownRepo : BaseRepo, IWellKnownRepo {
    private const string DiscoveryEndpoint = ".well-known/openid-configuration";
    private const string WebHostMetadataEndpoint = ".well-known/host-meta.json";
    private readonly IWellKnownProxy wellKnownProxy;
    private readonly IIdentityAccessManagementConfig identityAccessManagementConfig;
    public WellKnownRepo(IConnectivity connectivity, IObjectCache objectCache,
      IWellKnownProxy wellKnownProxy, IIdentityAccessManagementConfig identityAccessManagementConfig)
      : base(connectivity, objectCache) {
      this.wellKnownProxy = wellKnownProxy ?? throw new ArgumentNullException(nameof(wellKnownProxy));
      this.identityAccessManagementConfig = identityAccessManagementConfig ??
        throw new ArgumentNullException(nameof(identityAccessManagementConfig));
    }

    /// <summary>
    /// Each clientId produces its own URL, so documents for different clients are requested
    /// separately.
    /// </summary>
    public IObservable<DiscoveryDocument> GetDiscoveryDocument(string clientId, bool forceFetch) =>
      Get(DefaultDiscoveryUri(clientId), wellKnownProxy.FetchDiscoveryDocumentAsync, forceFetch.GetOrFetch(), DataRefresh.VerySlow);

    public IObservable<WebHostMetadata> GetWebHostMetadata(string relation, bool forceFetch) =>
      Get(DefaultWebHostMetadataUri(relation), uri => wellKnownProxy.FetchWebHostMetadataAsync(uri), forceFetch.GetOrFetch(), DataRefresh.VerySlow);

    /// <summary>
    /// With Authority "A" and clientId "c" this yields
    /// "A/.well-known/openid-configuration?client_id=c". The clientId is inserted without escaping,
    /// and a trailing slash on Authority gives a double slash.
    /// </summary>
    private string DefaultDiscoveryUri(string clientId) => $"{identityAccessManagementConfig.Authority}/{DiscoveryEndpoint}?client_id={clientId}";
    /// <summary>
    /// The scheme is always https on the configured Domain, and relation is inserted into the query
    /// without escaping.
    /// </summary>
    private string DefaultWebHostMetadataUri(string relation) => $"https://{identityAccessManagementConfig.Domain}/{WebHostMetadataEndpoint}?rel={relation}";
  }
}
