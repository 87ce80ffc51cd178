/*
 * Declares fetching a DiscoveryDocument and WebHostMetadata from given URIs.
 */
using DravaRel.Models.Entities;
using DravaRel.Utils.Auth;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IWellKnownProxy
    {
        Task<DiscoveryDocument> FetchDiscoveryDocumentAsync(string uri);
        Task<WebHostMetadata> FetchWebHostMetadataAsync(string uri);
    }
}
