/*
 * Overrides the proxy lookup of Xamarin's Android HTTP handler, using the JVM system properties
 * http.proxyHost and http.proxyPort. A null destination, an empty host or a port that doesn't
 * parse as an integer all give a direct connection.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Android.Net;

namespace Magister.Droid.Helpers
{
	public class AndroidPlatformProxyClientHandler : AndroidClientHandler
	{
		protected override async Task<Java.Net.Proxy> GetJavaProxy(Uri destination, CancellationToken cancellationToken)
		{
			Java.Net.Proxy javaProxy = Java.Net.Proxy.NoProxy;

			if (destination != null)
			{
				string proxyHost = Java.Lang.JavaSystem.GetProperty("http.proxyHost");
				int proxyPort;

				if (!string.IsNullOrEmpty(proxyHost) && 
					int.TryParse(
						Java.Lang.JavaSystem.GetProperty("http.proxyPort"), 
						out proxyPort))
				{
					// Built on a pool thread because the InetSocketAddress constructor tries to
					// resolve the host name; a token cancelled before the work starts makes this
					// await throw.
					javaProxy = await Task.Run(() =>
					{
						var address = new Java.Net.InetSocketAddress(proxyHost, proxyPort);

						// Proxy for all traffic
						return new Java.Net.Proxy(Java.Net.Proxy.Type.Http, address);
					}, cancellationToken);
				}
			}
			return javaProxy;
		}
	}
}
