/*
 * Variant of the app's HTTP client whose handler does not follow redirects, so users of
 * IHttpClientNoAutoRedirect get redirect responses themselves.
 */
using Magister.Api.Interface;
using Magister.Api.Interface.Implementation;
using Magister.Droid.Helpers;
using Plugin.DeviceInfo.Abstractions;

namespace Magister.Droid.Notifications
{
    public class HttpClientNoAutoRedirect : MHttpClient, IHttpClientNoAutoRedirect
    {
        public HttpClientNoAutoRedirect(IDeviceInfo info)
            : base(info, AndroidHttpClient.CreateHandler(info, false))
        {
        }
    }
}
