 /*
  * Resolves the OpenID discovery document and the school API host for an authority. The discovery
  * document is kept in a field and in a file. It is refetched only when absent, expired or issued
  * by another authority, and a failed refetch falls back to the stale copy. The school host is
  * read from the web host metadata of the authority's last two domain labels.
  */
 using Magister.Api.Helper;
using Magister.Api.Interface;
 using Magister.Api.Model;
using DravaRel.Models.Entities;
using Magister.Api.Providers.Interfaces;
using DravaRel.Models.Config;
using System;
 using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Utils.Auth;

namespace Magister.Api.Providers
{
    public class WellKnownProvider : IWellKnownProvider
    { 
        internal const string WEBHOSTMETADATA_ENDPOINT = ".well-known/host-meta.json";
        internal const string ZEN_API_RELATION = "magister-api";
        internal const string DISCOVERY_ENDPOINT = "/.well-known/openid-configuration";
        internal const string DISCOVERY_FILENAME = "discovery.json";
        private readonly IRequestProvider requestProvider;
        private readonly IFileHelper fileHelper;
        private readonly IIdentityAccessManagementConfig iamConfig;
        private DiscoveryDocumentFile cachedDiscoveryDocFile;

        public WellKnownProvider(IRequestProvider requestProvider, IFileHelper fileHelper, IIdentityAccessManagementConfig iamCOnfig)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(IRequestProvider));
            this.fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(IFileHelper));
            this.iamConfig = iamCOnfig ?? throw new ArgumentNullException(nameof(iamConfig));
        }

        public async Task<DiscoveryDocument> GetDiscoveryDocument(string authorityUrl)
        { 
            // The file is read only while the field is null, so after a successful load or fetch
            // later calls reuse the in-memory copy.
            cachedDiscoveryDocFile = cachedDiscoveryDocFile ?? fileHelper.LoadFile<DiscoveryDocumentFile>(DISCOVERY_FILENAME);

            // Issuer is compared to authorityUrl by exact string equality, so a document from
            // another authority, or one differing only by a trailing slash, triggers a fetch.
            if(cachedDiscoveryDocFile == null ||
                cachedDiscoveryDocFile.IsExpired() ||
                cachedDiscoveryDocFile.Doc.Issuer != authorityUrl) //from bug, check mitigates alert from calling an incorrect auth server 
            {
                try
                {
                    var doc = await requestProvider
                                .GetAsync<DiscoveryDocument>(authorityUrl, $"{WellKnownProvider.DISCOVERY_ENDPOINT}?client_id={iamConfig.ClientId}");

                    cachedDiscoveryDocFile = new DiscoveryDocumentFile(doc, DateTime.Now);

                    fileHelper.SaveFile(WellKnownProvider.DISCOVERY_FILENAME, cachedDiscoveryDocFile);
                }
                catch
                {
                    //Keep trying to use the last known doc if we can't fetch otherwise throw to show visual notification
                    if (cachedDiscoveryDocFile == null)
                        throw;

                    // With a stale copy at hand the error is swallowed, IncreaseTTL is given ten
                    // minutes, and the old document is returned below.
                    cachedDiscoveryDocFile.IncreaseTTL(TimeSpan.FromMinutes(10));
                }
                
            }
            
            return cachedDiscoveryDocFile.Doc;
        }

        public async Task<Uri> GetZenSchoolHost(string authorityUrl, Func<string> getAccessTokenFunc)
        {
            var uri = new Uri(authorityUrl);
            var hostSegments = uri.Host.Split('.');
            // For login.example.nl the three labels lose the first one, giving example.nl. With a
            // single-label host the count is negative, which Skip treats as zero, so the whole
            // host is kept.
            var webHostName = string.Join(".", hostSegments.Skip(hostSegments.Count() - 2));

            var httpsScheme = uri.Scheme + Uri.SchemeDelimiter;
            var webHostWithScheme = httpsScheme + webHostName;

            var data = await requestProvider
                .GetAsync<WebHostMetadata>(webHostWithScheme, $"{WEBHOSTMETADATA_ENDPOINT}?rel={ZEN_API_RELATION}", getAccessTokenFunc);

            // First throws when no link has the magister-api relation, and the Uri constructor
            // throws on a malformed Href; neither is caught here.
            var zenSchoolApiHref = new Uri(data.Links.First(l => l.Rel == ZEN_API_RELATION).Href);

            // Only scheme and host are kept, so any path, query or explicit port in Href is
            // dropped.
            return new Uri(zenSchoolApiHref.Scheme + Uri.SchemeDelimiter + zenSchoolApiHref.Host);
        }
    }
}
