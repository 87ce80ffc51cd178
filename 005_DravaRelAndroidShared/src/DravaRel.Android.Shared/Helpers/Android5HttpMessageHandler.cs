/*
 * Exposes a standard HttpClientHandler through IHttpMessageHandler by forwarding the interface's
 * SendAsync and Dispose to the inherited members. The initializer selects it only on Android 5.0.
 */
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Java.IO;
using DravaRel.Utils.Http.Interfaces;

namespace DravaRel.Android.Shared.Helpers
{
    public class Android5HttpMessageHandler : HttpClientHandler, IHttpMessageHandler
    {
        Task<HttpResponseMessage> IHttpMessageHandler.SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return SendAsync(request, cancellationToken);
        }

        void IHttpMessageHandler.Dispose(bool disposing)
        {
            Dispose(disposing);
        }
    }
}
