/*
 * Sends HTTP requests through clients from an IHttpClientContainer and turns the responses into
 * typed results. The IRequestProvider methods return cold observables built by WithClient.
 * WithClient waits until subscription to take a client for the optional access-token function,
 * then passes the call through HandleHttpCall with the optional onRetry callback and
 * OngeldigeSessieException as its exception type. The explicit IHttpClient methods take absolute
 * URI strings and run the same path with no token and no retry. They await the observable and
 * replace OngeldigeSessieException with UnauthorizedException.
 */
using Magister.Api.Exceptions;
using Magister.Api.Service.Helper;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Http.ServiceExceptions;
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Magister.Api.Interface.Implementation
{
    public class RequestProvider : IRequestProvider, IHttpClient
    {
        private readonly IHttpClientContainer httpClientContainer;

        public RequestProvider(IHttpClientContainer httpClientContainer, IInfoService infoService)
        {
            this.httpClientContainer = httpClientContainer ?? throw new ArgumentNullException(nameof(httpClientContainer));
            // Default headers are set from infoService.AppVersion once, at construction, before
            // any request can be made; a null infoService throws ArgumentNullException here.
            this.httpClientContainer.SetDefaultHeaders((infoService ?? throw new ArgumentNullException(nameof(infoService))).AppVersion);
        }

        #region IRequestProvider

        public IObservable<T> GetAsync<T>(string baseUrl, string relativeUrl, Func<string> getIamAccesToken = null, Func<Task> onRetry = null) where T : class
            => WithClient<T>(getIamAccesToken, c => c.GetAsync(CreateUri(baseUrl, relativeUrl)), onRetry);

        public IObservable<T> PostAsync<T>(string baseUrl, string relativeUrl, Func<string> getIamAccesToken, object data, Func<Task> onRetry = null) where T : class
            => WithClient<T>(getIamAccesToken, c => c.PostAsync(CreateUri(baseUrl, relativeUrl), data.ToStringContent(HttpMethod.Post)), onRetry);

        /// <summary>
        /// Unlike the other IRequestProvider methods, this overload takes a finished Uri and ready
        /// form content, and never passes a retry callback.
        /// </summary>
        public IObservable<T> PostAsync<T>(Uri uri, FormUrlEncodedContent content, Func<string> iam_AccessToken = null) where T : class
            => WithClient<T>(iam_AccessToken, c => c.PostAsync(uri, content), null);

        public IObservable<T> DeleteAsync<T>(string baseUrl, string relativeUrl, Func<string> getIamAccesToken, Func<Task> onRetry = null) where T : class
            => WithClient<T>(getIamAccesToken, c => c.DeleteAsync(CreateUri(baseUrl, relativeUrl)), onRetry);

        public IObservable<T> PutAsync<T>(string baseUrl, string relativeUrl, Func<string> getIamAccesToken, object data, Func<Task> onRetry = null) where T : class
            => WithClient<T>(getIamAccesToken, c => c.PutAsync(CreateUri(baseUrl, relativeUrl), data.ToStringContent(HttpMethod.Put)), onRetry);

        #endregion IRequestProvider

        #region IHttpClient

        /// <summary>
        /// Explicit implementation, reachable only through an IHttpClient reference; the string
        /// must be an absolute URI, or new Uri throws UriFormatException before any request is
        /// sent.
        /// </summary>
        Task<T> IHttpClient.GetAsync<T>(string uri)
            => WithClientOP<T>(c => c.GetAsync(new Uri(uri)));

        Task<T> IHttpClient.PostAsync<T>(string uri, HttpContent content)
            => WithClientOP<T>(c => c.PostAsync(new Uri(uri), content));

        Task<T> IHttpClient.PostDataAsync<T>(string uri, object data)
            => WithClientOP<T>(c => c.PostAsync(new Uri(uri), data.ToStringContent(HttpMethod.Post)));

        Task<T> IHttpClient.PutDataAsync<T>(string uri, object data)
            => WithClientOP<T>(c => c.PutAsync(new Uri(uri), data.ToStringContent(HttpMethod.Put)));

        Task<T> IHttpClient.PatchDataAsync<T>(string uri, HttpContent content)
            => WithClientOP<T>(c => c.PatchAsync(new Uri(uri), content));

        Task<T> IHttpClient.DeleteAsync<T>(string uri)
            => WithClientOP<T>(c => c.DeleteAsync(new Uri(uri)));

        #endregion IHttpClient

        private static Uri CreateUri(string baseUrl, string relativeUrl)
            => new Uri(new Uri(baseUrl), relativeUrl);

        /// <summary>
        /// Observable.Defer means no client is taken and no request is sent until subscription, and
        /// each subscription takes a fresh client and sends the request anew.
        /// </summary>
        private IObservable<T> WithClient<T>(Func<string> getIamAccesToken, Func<IMHttpClient, Task<HttpResponseMessage>> verb, Func<Task> onRetry) where T : class
            => Observable.Defer(() =>
                {
                    var client = httpClientContainer.GetClient(getIamAccesToken);

                    return Observable.FromAsync(() => verb(client));
                })
                .HandleHttpCall<T, OngeldigeSessieException>(onRetry);

        /// <summary>
        /// Awaiting the observable yields its last value, or throws InvalidOperationException if it
        /// completes empty; Catch swaps OngeldigeSessieException for UnauthorizedException so
        /// callers of this path see only the latter.
        /// </summary>
        private async Task<T> WithClientOP<T>(Func<IMHttpClient, Task<HttpResponseMessage>> verb) where T : class
            => await WithClient<T>(null, verb, null)
                .Catch<T, OngeldigeSessieException>(ex => Observable.Throw<T>(new UnauthorizedException()));
    }
}
