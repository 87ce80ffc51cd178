/*
 * Sends HTTP requests on behalf of the active user account, resolving host-less addresses against
 * that account's school host, attaching its bearer token and turning responses into typed results.
 * The observable methods wait for the cache's token-validity check, then send through the shared
 * client and pass the response to a helper together with a token-refresh function. The
 * Task-returning interface members go through WithRefreshingClientOP, which uses tokens handed to
 * SetAuthorizationContext when any are stored and otherwise the active account's token. That path
 * reports OngeldigeSessieException as UnauthorizedException. The stored tokens sit in a static
 * field, so every instance sees them.
 */
using Magister.Api.Exceptions;
using Magister.Api.Interface.Implementation;
using Magister.Api.Service.Base;
using Magister.Api.Service.Helper;
using DravaRel.Models.Exceptions;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Http.ServiceExceptions;
using Newtonsoft.Json;
using ReactiveUI;
using System;
using System.Net.Http;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using Unity.Resolution;

namespace Magister.Api.Interface.Implementation
{
    public class RequestProviderActiveUserAccount : IRequestProviderActiveUserAccount, IAuthHttpClient, IHttpClient
    {
        private readonly IUserAccountsCache useraccountsCache;
        private readonly IInfoService infoService;
        /// <summary>
        /// One client is shared by all calls; each request sets its bearer token again just before
        /// sending.
        /// </summary>
        private readonly IMHttpClient httpClient;
        private readonly JsonSerializerSettings jsonSerializerSettings;

        public RequestProviderActiveUserAccount(IUserAccountsCache useraccountsCache, IMHttpClient httpClient, IInfoService infoService, JsonSerializerSettings serializerSettings)
        {
            this.useraccountsCache = useraccountsCache ?? throw new ArgumentNullException(nameof(useraccountsCache));
            this.infoService = infoService ?? throw new ArgumentNullException(nameof(infoService));
            this.httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
            this.jsonSerializerSettings = serializerSettings ?? throw new ArgumentNullException(nameof(serializerSettings));
            // Default headers are applied once here, from the app version, so every later request
            // on this client carries them.
            this.httpClient.SetDefaultHeaders(infoService.AppVersion);
        }

        #region private
        /// <summary>
        /// Read on every lookup, so the host always reflects whichever account is active at that
        /// moment; a missing account or a null SchoolHost both end in NoActiveUserException.
        /// </summary>
        private Uri ActiveSchoolHostUri
        {
            get
            {
                var host = useraccountsCache.ActiveUserAccount?.SchoolHost;

                if (host == null)
                    throw new NoActiveUserException();

                return new Uri(host);
            }
        }

        /// <summary>
        /// The single-argument Uri constructor must parse the string first. When the parsed result
        /// has a host it is returned untouched; only when the host is empty is the same string
        /// combined with ActiveSchoolHostUri, so only that case needs an active account.
        /// </summary>
        private Uri CreateActiveSchoolHostUri(string relativeUri)
        {
            var uri = new Uri(relativeUri);

            return !string.IsNullOrWhiteSpace(uri.Host) 
                ? uri 
                : new Uri(ActiveSchoolHostUri, relativeUri);
        }

        #region IRequestProviderActiveUserAccount

        /// <summary>
        /// The address is built inside the lambda, so the host lookup happens when the request is
        /// sent, after the token check has emitted.
        /// </summary>
        public IObservable<T> GetAsync<T>(string relativeUrl) where T : class
            => WithRefreshingClient<T>(c => c.GetAsync(CreateActiveSchoolHostUri(relativeUrl)));

        /// <summary>
        /// Unlike the other verbs, this one resolves a fresh client from the container on each
        /// call, sets its headers each time, and hands HandleHttpCall UnauthorizedException instead
        /// of OngeldigeSessieException.
        /// </summary>
        public IObservable<T> GetAsyncNoAutoRedirecting<T>(string relativeUrl) where T : class
        {
            var client = DependencyContainer.Instance.Resolve<IHttpClientNoAutoRedirect>();

            client.SetDefaultHeaders(infoService.AppVersion);

            return useraccountsCache.ActiveUserEnsureValidToken().SelectMany(_ => 
                Observable.FromAsync(() =>
                        client.SetBearerToken(useraccountsCache.ActiveUserAccount.IAMAccessTokenF).GetAsync(CreateActiveSchoolHostUri(relativeUrl)))
                    .HandleHttpCall<T, UnauthorizedException>(useraccountsCache.CreateActiveUserRefreshAccessTokenFunc()));
        }

        public IObservable<T> PostAsync<T>(string relativeUrl, object data) where T : class
            => WithRefreshingClient<T>(c => c.PostAsync(CreateActiveSchoolHostUri(relativeUrl), data.ToStringContent(HttpMethod.Post)));

        public IObservable<T> DeleteAsync<T>(string relativeUrl) where T : class
            => WithRefreshingClient<T>(c => c.DeleteAsync(CreateActiveSchoolHostUri(relativeUrl)));

        public IObservable<T> PutAsync<T>(string relativeUrl, object data) where T : class
           => WithRefreshingClient<T>(client => client.PutAsync(CreateActiveSchoolHostUri(relativeUrl), data.ToStringContent(HttpMethod.Put)));

        /// <summary>
        /// Observable.FromAsync defers the verb until subscription, so each subscription to the
        /// returned observable runs the token check and sends the request again.
        /// </summary>
        private IObservable<T> WithRefreshingClient<T>(Func<IMHttpClient, Task<HttpResponseMessage>> verb, bool throwOnFailedStatusCode = true) where T : class 
            => useraccountsCache.ActiveUserEnsureValidToken().SelectMany(_ =>
            {
                // The token is set only after ActiveUserEnsureValidToken has emitted, so the token
                // accessor is read after any refresh that check performed.
                var client = httpClient.SetBearerToken(useraccountsCache.ActiveUserAccount.IAMAccessTokenF);

                return Observable.FromAsync(() => verb(client))
                    .HandleHttpCall<T, OngeldigeSessieException>(
                        useraccountsCache.CreateActiveUserRefreshAccessTokenFunc(),
                        throwOnFailedStatusCode);
            });

        #endregion IRequestProviderActiveUserAccount

        #region IMHttpClient
        /// <summary>
        /// Awaiting the IObservable yields its last value; if the sequence completes without one,
        /// the await throws InvalidOperationException.
        /// </summary>
        async Task<T> IHttpClient.GetAsync<T>(string uri)
        {
            return await WithRefreshingClientOP<T>(c => c.GetAsync(CreateActiveSchoolHostUri(uri)));
        }

        public async Task<T> PostDataAsync<T>(string uri, object data) where T : class
        {
            return await WithRefreshingClientOP<T>(c => c.PostAsync(CreateActiveSchoolHostUri(uri), data.ToStringContent(HttpMethod.Post)));
        }

        public async Task<T> PostAsync<T>(string uri, HttpContent content) where T : class
        {
            return await WithRefreshingClientOP<T>(c => c.PostAsync(CreateActiveSchoolHostUri(uri), content));
        }

        public async Task<T> PutDataAsync<T>(string uri, object data) where T : class
        {
            return await WithRefreshingClientOP<T>(client => client.PutAsync(CreateActiveSchoolHostUri(uri), data.ToStringContent(HttpMethod.Put)));
        }

        public async Task<T> PatchDataAsync<T>(string uri, HttpContent iContent) where T : class
        {
            return await WithRefreshingClientOP<T>(client => client.PatchAsync(CreateActiveSchoolHostUri(uri), iContent));
        }

        async Task<T> IHttpClient.DeleteAsync<T>(string uri)
        {
            return await WithRefreshingClientOP<T>(c => c.DeleteAsync(CreateActiveSchoolHostUri(uri)));
        }
        #endregion IMHttpClient

        #region IAuthHttpClient

        /// <summary>
        /// Targets always come from the active account's host or from absolute addresses, so a
        /// fixed base address is rejected.
        /// </summary>
        public void SetBaseAddress(Uri baseAddress)
            => throw new NotSupportedException();

        /// <summary>
        /// Static, so tokens given to any instance redirect every instance's WithRefreshingClientOP
        /// calls; passing null tokens to SetAuthorizationContext returns them to the active-account
        /// path.
        /// </summary>
        private static IAMTokens tempTokens;

        /// <summary>
        /// Only the tokens are kept; the discovery document, client id, scopes and refresh callback
        /// are not stored.
        /// </summary>
        public void SetAuthorizationContext(DiscoveryDocument discovery, string clientId, string scopes, IAMTokens tokens, Action<IAMTokens> onTokensRefreshed) 
            => tempTokens = tokens;

        /// <summary>
        /// Emits the active account's plain access token once the validity check has emitted.
        /// </summary>
        public Task<string> GetOrRefreshAccessTokenAsync(CancellationToken cancellationToken)
            => useraccountsCache.ActiveUserEnsureValidToken().Select(_ => useraccountsCache.ActiveUserAccount.IAMAccessToken).ToTask();

        public async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpCompletionOption completeOption,
            CancellationToken cancellationToken, bool throwOnFailedStatusCode)
            => await WithRefreshingClientOP<HttpResponseMessage>(
                c =>
                {
                    // The caller's request is changed in place. After the first pass the address
                    // is absolute with a host, so a second pass returns it unchanged.
                    request.RequestUri = CreateActiveSchoolHostUri(request.RequestUri.OriginalString);

                    // A HttpRequestMessage can be sent only once, so each attempt sends a copy;
                    // the content object is shared between copies, not duplicated.
                    return c.SendAsync(CloneRequest(request), completeOption, cancellationToken);
                },
                throwOnFailedStatusCode);

        private static HttpRequestMessage CloneRequest(HttpRequestMessage request)
        {
            // Only the method, address, content reference, version and headers are carried over.
            var clone = new HttpRequestMessage(request.Method, request.RequestUri) { Content = request.Content, Version = request.Version };
            foreach (var header in request.Headers)
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            return clone;
        }

        public async Task<HttpResponseMessage> GetAsync(string requestUri, bool throwOnFailedStatusCode)
        {
            return await WithRefreshingClientOP<HttpResponseMessage>
            (
                c => c.GetAsync(CreateActiveSchoolHostUri(requestUri)),
                throwOnFailedStatusCode
            );
        }

        public async Task<HttpResponseMessage> DeleteAsync(string requestUri, bool throwOnFailedStatusCode)
        {
            return await WithRefreshingClientOP<HttpResponseMessage>
            (
                c => c.DeleteAsync(CreateActiveSchoolHostUri(requestUri)),
                throwOnFailedStatusCode
            );
        }

        public async Task<HttpResponseMessage> PostAsync(string requestUri, HttpContent content, bool throwOnFailedStatusCode)
        {
            return await WithRefreshingClientOP<HttpResponseMessage>
            (
                c => c.PostAsync(CreateActiveSchoolHostUri(requestUri), content),
                throwOnFailedStatusCode
            );
        }

        /// <summary>
        /// AbsoluteUri requires an absolute Uri; a relative one throws before any request is made.
        /// </summary>
        public async Task<HttpResponseMessage> PostAsync(Uri requestUri, HttpContent content, bool throwOnFailedStatusCode)
        {
            return await WithRefreshingClientOP<HttpResponseMessage>
            (
                c => c.PostAsync(CreateActiveSchoolHostUri(requestUri.AbsoluteUri), content),
                throwOnFailedStatusCode
            );
        }

        public async Task<HttpResponseMessage> PutAsync(string requestUri, HttpContent content, bool throwOnFailedStatusCode)
        {
            return await WithRefreshingClientOP<HttpResponseMessage>
            (
                c => c.PutAsync(CreateActiveSchoolHostUri(requestUri), content),
                throwOnFailedStatusCode
            );
        }

        /// <summary>
        /// When tempTokens is set, the validity check is skipped and no refresh function is
        /// supplied (null onRetry). Otherwise the check runs first and the active account's
        /// accessor and refresh function are used. OngeldigeSessieException from either branch is
        /// replaced by a new UnauthorizedException, and the original exception is dropped.
        /// </summary>
        private IObservable<T> WithRefreshingClientOP<T>(Func<IMHttpClient, Task<HttpResponseMessage>> verb, bool throwOnFailedStatusCode = true) where T : class 
            => (tempTokens != null ?
                UseHttpClient<T>(() => tempTokens.AccessToken, verb, null, throwOnFailedStatusCode) :
                useraccountsCache.ActiveUserEnsureValidToken().SelectMany(_ => 
                    UseHttpClient<T>(useraccountsCache.ActiveUserAccount.IAMAccessTokenF, verb, useraccountsCache.CreateActiveUserRefreshAccessTokenFunc(), throwOnFailedStatusCode))).
                        Catch<T, Magister.Api.Exceptions.OngeldigeSessieException>(ex => Observable.Throw<T>(new UnauthorizedException()));
        
        /// <summary>
        /// The steps run in a fixed order: send, check the status with the flag, deserialize the
        /// body into T, then RetryOn reacts to UnauthorizedException raised anywhere before it,
        /// using onRetry.
        /// </summary>
        private IObservable<T> UseHttpClient<T>(Func<string> getToken, Func<IMHttpClient, Task<HttpResponseMessage>> verb, Func<Task> onRetry, bool throwOnFailedStatusCode = true) where T : class
        {
            var client = httpClient.SetBearerToken(getToken);

            return Observable.FromAsync(() => verb(client))
                .HandleHttpResponseMessage(throwOnFailedStatusCode)
                .SelectMany(response => response.DeserializeHttpResponseMessage<T>(jsonSerializerSettings))
                .RetryOn<T, UnauthorizedException>(onRetry);
        }
        
        /// <summary>
        /// Computed on each read from the app version, through the shared client.
        /// </summary>
        public string UserAgent => httpClient.GetUserAgent(this.infoService.AppVersion);
        #endregion AuthHttpRequestProvider
        #endregion
    }
}
