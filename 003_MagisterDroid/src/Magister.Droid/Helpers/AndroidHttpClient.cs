/*
 * Builds the app's Android HTTP client on top of MHttpClient, with a handler that
 * MainActivity.UseManagedHttpClientHandler picks for the device: the managed HttpClientHandler or
 * AndroidPlatformProxyClientHandler.
 */
using System.Net.Http;
using Magister.Api.Interface.Implementation;
using Plugin.DeviceInfo.Abstractions;

namespace Magister.Droid.Helpers
{
    public class AndroidHttpClient : MHttpClient
    {
        public AndroidHttpClient(IDeviceInfo info)
            : base(info, CreateHandler(info, true))
        {
        }

        /// <summary>
        /// HttpClientNoAutoRedirect also uses this and passes false, so redirect responses reach
        /// its callers instead of being followed.
        /// </summary>
        internal static HttpMessageHandler CreateHandler(IDeviceInfo info, bool allowAutoRedirect)
        {
            return MainActivity.UseManagedHttpClientHandler(info)
                ? new HttpClientHandler { AllowAutoRedirect = allowAutoRedirect }
                : new AndroidPlatformProxyClientHandler { AllowAutoRedirect = allowAutoRedirect };
        }
    }
}
