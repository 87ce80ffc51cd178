/*
 * Signs a user in through an OpenID Connect login in an external browser and revokes IAM
 * connections through the repository. LoginExternalBrowser builds the front-channel parameters,
 * runs the OidcClient login with the injected browser and HTTP handler, and turns the result into
 * IAMTokens plus user info. A cancelled login and one foreground-state failure yield an
 * unsuccessful AuthResult, while an error result from the login throws LoginException.
 */
using System;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using IdentityModel.Client;
using IdentityModel.OidcClient;
using IdentityModel.OidcClient.Browser;
using DravaRel.Models.Config;
using DravaRel.Models.Exceptions;
using DravaRel.Models.Repos;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Services;
using ReactiveUI;

namespace DravaRel.Models.Providers {
    public class IdentityAccessManagement : IIdentityAccessManagement {
        private readonly IIamRepo iamRepo;
        private readonly IBrowser browser;
        private readonly IHttpMessageHandler httpMessageHandler;
        private readonly IIdentityAccessManagementConfig config;

        /// <summary>
        /// All four dependencies are required; a null one throws ArgumentNullException here instead
        /// of failing later during login.
        /// </summary>
        public IdentityAccessManagement(IIamRepo iamRepo, IIdentityAccessManagementConfig config,
                                        IBrowser browser, IHttpMessageHandler httpMessageHandler) 
        {
            this.iamRepo = iamRepo ?? throw new ArgumentNullException(nameof(iamRepo));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.browser = browser ?? throw new ArgumentNullException(nameof(browser));
            this.httpMessageHandler = httpMessageHandler ?? throw new ArgumentNullException(nameof(httpMessageHandler));
        }

        /// <summary>
        /// The configured client id is sent along with the refresh token, so revocation targets
        /// this client's grant.
        /// </summary>
        public async Task RevokeIamConnection(string refreshToken)
        {
            await this.iamRepo.RevokeIAMConnection(this.config.ClientId, refreshToken);
        }

        public IObservable<AuthResult> LoginExternalBrowser(string? tenant = null, string? loginhint = null)
        {
            return Observable.StartAsync((Func<Task<AuthResult>>)(async () => {
                Parameters loginParams;
                // Both values are needed for a targeted login; with only one of them, for example
                // a tenant but a null hint, the user gets the account picker.
                if (string.IsNullOrEmpty(tenant) || string.IsNullOrEmpty(loginhint))
                {
                    loginParams = new Parameters { {"prompt", "select_account"} };
                }
                else
                {
                    // Forces a fresh login; the tenant travels inside acr_values with a "tenant:"
                    // prefix and the hint pre-fills the account.
                    loginParams = new Parameters { {"prompt", "login"}, {"acr_values", "tenant:"+ tenant}, {"login_hint", loginhint} };
                }


                LoginResult loginResult;
                try
                {
                    // The injected handler is cast to HttpMessageHandler for the backchannel, so
                    // it must derive from that class or the cast throws inside this try.
                    OidcClient oidcClient = new OidcClient(new OidcClientOptions
                    {
                        Authority = this.config.Authority,
                        ClientId = this.config.ClientId,
                        Scope = this.config.Scopes,
                        RedirectUri = this.config.RedirectUri.AbsoluteUri,
                        Browser = this.browser,
                        BackchannelHandler = (HttpMessageHandler)this.httpMessageHandler
                    });
                    // The browser timeout is given in seconds: five minutes becomes 300.
                    loginResult = await oidcClient.LoginAsync(new LoginRequest
                    {
                        FrontChannelExtraParameters = loginParams,
                        BrowserDisplayMode = DisplayMode.Visible,
                        BrowserTimeout = (int)TimeSpan.FromMinutes(5).TotalSeconds
                    });
                }
                catch (TaskCanceledException)
                {
                    await Task.Delay(500).ConfigureAwait(false); // geef externe browser even wat tijd om te sluiten

                    // A cancelled browser login is reported as an unsuccessful result, not as an
                    // error.
                    return new AuthResult(false);
                }
                catch (Exception exception) when (exception.Message.Contains(
                    "The UIWindowScene for the returned window was not in the foreground active state."))
                {
                    // This message-matched failure is also treated as a plain unsuccessful login.
                    return new AuthResult(false);
                }

                // A result that carries an error is surfaced to subscribers as LoginException with
                // the login's error text.
                if (loginResult.IsError)
                {
                    throw new LoginException(loginResult.Error);
                }

                // The lifetime is computed from the expiration relative to now; an expiration one
                // hour ahead gives 3600 seconds.
                var iamTokens = new IAMTokens(
                        loginResult.AccessToken,
                        loginResult.RefreshToken,
                        (int)(loginResult.AccessTokenExpiration - DateTimeOffset.Now).TotalSeconds,
                        AppDateTime.Now);
                return new AuthResult(
                    true,
                    iamTokens,
                    UserInfo.FromClaimsPrincipal(loginResult.User));
            }), RxApp.MainThreadScheduler)
            .SubscribeOn(RxApp.MainThreadScheduler);
        }
    }
}
