/*
 * Message-sending abstraction with a send method and a disposal hook; PiwikAnalytics adapts it
 * into an HttpClient handler through AsHttpMessageHandler.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace DravaRel.Utils.Http.Interfaces
{
    public interface IHttpMessageHandler
    {
        Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken);

        void Dispose(bool disposing);
    }
}
