/*
 * Builds the app's dependency container without any UI and drives the app's own sign-in and HTTP
 * code from tests. SignIn starts the app's login and waits for the URL the app asks the device to
 * open. A callback then plays the user in the browser, and the redirect it returns is handed back
 * to the login. Connect turns the resulting tokens into a Session whose authenticated client
 * points at the API base address from host metadata. Browser posts the sign-in form through the
 * same native handler and can cut off the network until disposed.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using DravaRel.Android.Shared;
using DravaRel.Android.Shared.Helpers;
using DravaRel.Models.Config;
using DravaRel.Models.Providers;
using DravaRel.Models.Repos;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.Utils.Auth;
using DravaRel.Utils.Logging;
using DravaRel.Utils.Piwik;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Services;
using Magister.Api;
using Prism.Ioc;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xunit;

namespace Magister.Tests
{
    // The app's container as App.RegisterDependencies (004) fills it for the DravaRel side: 006's module initializer,
    // the instances 004's OPCompatibility and App add (no active account yet: in-memory object cache), and the
    // platform's registrations of 005's AndroidInitializer (NativeHttpMessageHandler).
    public sealed class PhoneApp
    {
        /// <summary>
        /// One config object serves both the container and Session.Resume, so refreshes use the
        /// same client id and scopes as sign-in.
        /// </summary>
        public static readonly IdentityAccessManagementConfig Config = new IdentityAccessManagementConfig(
            "school-portal.example", "https://accounts.school-portal.example", "YOUR_CLIENT_ID",
            new Uri("m6loapp://oauth2redirect/"), "email offline_access openid profile magister.zen calendar.to-do.user");

        private readonly DependencyContainer container = new DependencyContainer();

        public PhoneApp()
        {
            // Registry forwards the module's registrations to this container; only plain type,
            // singleton and instance registrations are supported.
            var registry = new Registry(container);
            DravaRel.Models.ModuleInitializer.RegisterDependencies(registry);
            container.RegisterInstance<IObjectCache>(new InMemoryObjectCache(new Akavache.InMemoryBlobCache()));
            container.RegisterInstance<IdentityModel.OidcClient.Browser.IBrowser>(new ExternalAuthenticationBrowser(Config.RedirectUri));
            container.RegisterInstance<IConnectivity>(new DravaRel.Utils.Services.Connectivity());
            container.RegisterType<IDeviceInfoService, DeviceInfoService>();
            container.RegisterTypeSingleton<ILogger, Logger>();
            container.RegisterTypeSingleton<PiwikLogger>();
            container.RegisterInstance<IIdentityAccessManagementConfig>(Config);
            container.RegisterInstance<IPiwikOptions>(new PiwikOptions("iddinkgroup.piwik.pro", "YOUR_PIWIK_SITE_ID", 1, 2, true));
            container.RegisterTypeSingleton<IPiwikAnalytics, PiwikAnalytics>();
            // NoActivity lets the platform initializer run without any screen.
            new AndroidInitializer(new NoActivity()).RegisterTypes(registry);
        }

        /// <summary>
        /// Every service comes from this one container, so the login and HTTP clients used below
        /// share the same registrations.
        /// </summary>
        public T Get<T>() => container.Resolve<T>();

        // Signs in through the app's IdentityAccessManagement; `user` plays the person in the device browser:
        // it gets the authorize URL the app opened and returns the m6loapp:// redirect (null: never comes back).
        public async Task<AuthResult> SignIn(Func<string, Task<string>> user, string tenant = null, string hint = null)
        {
            // RunContinuationsAsynchronously keeps the awaiting sign-in code from running inside
            // the UrlOpened handler.
            var opened = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            // TrySetResult ignores later calls, so only the first opened URL is used.
            EventHandler<string> onOpen = (s, url) => opened.TrySetResult(url);
            Plugins.PhoneState.UrlOpened += onOpen;
            try
            {
                // Login is started before the wait for the browser URL; ToTask subscribes to the
                // observable at this point.
                var login = Get<IIdentityAccessManagement>().LoginExternalBrowser(tenant, hint).ToTask();
                // Each wait fails with a TimeoutException after 20 seconds instead of hanging the
                // test.
                var redirect = await user(await opened.Task.WaitAsync(TimeSpan.FromSeconds(20)));
                Assert.True(ExternalAuthenticationBrowser.OnRedirect(redirect)); // as MainActivity.OnNewIntent
                return await login.WaitAsync(TimeSpan.FromSeconds(20));
            }
            finally
            {
                // The handler is removed even on failure, so later URL openings don't reach this
                // finished sign-in.
                Plugins.PhoneState.UrlOpened -= onOpen;
            }
        }

        /// <summary>
        /// Signs in with the same name as user and password, then connects with the resulting
        /// tokens.
        /// </summary>
        public async Task<Session> Session(string name = "leerling") =>
            await Connect((await SignIn(Browser.SignsIn(name, name))).IAMTokens);

        // What the DravaRel Accounts provider (006 Accounts.UpdateUserAccount) does with the tokens: discovery,
        // authorization context of the app's IAuthHttpClient, host-meta, API base address (AccountsProxy.SetApiContext).
        public async Task<Session> Connect(IAMTokens tokens)
        {
            var wellKnown = Get<IWellKnownRepo>();
            // The discovery document is fetched for the configured client id before the tokens are
            // set, because Resume passes it to the client.
            var session = new Session(Get<IAuthHttpClient>(), await wellKnown.GetDiscoveryDocument(Config.ClientId));
            session.Resume(tokens);
            var meta = await wellKnown.GetWebHostMetadata("magister-api");
            // The first link with the API's rel sets the base address; First throws if host-meta
            // has no such link.
            session.Http.SetBaseAddress(new Uri(meta.Links.First(l => l.Rel == "magister-api").Href));
            return session;
        }

        /// <summary>
        /// Activity service whose methods do nothing, since no screen is shown.
        /// </summary>
        private sealed class NoActivity : IActivityService
        {
            public void AdjustSoftInputMode(WindowSoftInputModeAdjust softInputMode) { }
            public void MoveToBack() { }
            public void SetStatusBarColor(Color color) { }
        }

        // As 004's ContainerRegistryAdapter: Prism registrations onto the app's DependencyContainer.
        private sealed class Registry : IContainerRegistry
        {
            private readonly DependencyContainer c;
            public Registry(DependencyContainer c) => this.c = c;
            /// <summary>
            /// Each supported method returns this so that registrations can be chained; named,
            /// factory, scoped and query calls throw NotSupportedException.
            /// </summary>
            public IContainerRegistry RegisterInstance(Type type, object instance) { c.RegisterInstance(type, instance); return this; }
            public IContainerRegistry RegisterSingleton(Type from, Type to) { c.RegisterTypeSingleton(from, to); return this; }
            public IContainerRegistry Register(Type from, Type to) { c.RegisterType(from, to); return this; }
            public IContainerRegistry RegisterInstance(Type type, object instance, string name) => throw new NotSupportedException();
            public IContainerRegistry RegisterSingleton(Type from, Type to, string name) => throw new NotSupportedException();
            public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod) => throw new NotSupportedException();
            public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod) => throw new NotSupportedException();
            public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes) => throw new NotSupportedException();
            public IContainerRegistry Register(Type from, Type to, string name) => throw new NotSupportedException();
            public IContainerRegistry Register(Type type, Func<object> factoryMethod) => throw new NotSupportedException();
            public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod) => throw new NotSupportedException();
            public IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes) => throw new NotSupportedException();
            public IContainerRegistry RegisterScoped(Type from, Type to) => throw new NotSupportedException();
            public IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod) => throw new NotSupportedException();
            public IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod) => throw new NotSupportedException();
            public bool IsRegistered(Type type) => throw new NotSupportedException();
            public bool IsRegistered(Type type, string name) => throw new NotSupportedException();
        }
    }

    /// <summary>
    /// A signed-in API client for tests that wraps the app's IAuthHttpClient and keeps the latest
    /// tokens the client reports.
    /// </summary>
    public sealed class Session
    {
        private readonly DiscoveryDocument discovery;
        public Session(IAuthHttpClient http, DiscoveryDocument discovery) { Http = http; this.discovery = discovery; }
        public IAuthHttpClient Http { get; }
        public IAMTokens Tokens { get; private set; }
        public int Refreshes { get; private set; }

        // The tokens the phone holds (e.g. after a while in the background), as the account's stored tokens.
        public void Resume(IAMTokens tokens)
        {
            Tokens = tokens;
            // Whenever the client reports new tokens, they are stored and Refreshes grows by one,
            // so a test can compare it before and after a request.
            Http.SetAuthorizationContext(discovery, PhoneApp.Config.ClientId, PhoneApp.Config.Scopes, tokens, t => { Tokens = t; Refreshes++; });
        }

        /// <summary>
        /// Builds the tokens from their parts, for instance to resume with an expiry in the past.
        /// </summary>
        public void Resume(string accessToken, string refreshToken, DateTime expiry) => Resume(new IAMTokens(accessToken, refreshToken, expiry));
    }

    // The person at the device browser: the sign-in page loaded through the device proxy, like the phone's browser.
    public static class Browser
    {
        /// <summary>
        /// AllowAutoRedirect is off so that Submit can read the Location itself; the final redirect
        /// uses the app's custom scheme.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient(new NativeHttpMessageHandler { AllowAutoRedirect = false });

        /// <summary>
        /// Loads the authorize page, posts its form with the credentials and action inloggen, and
        /// returns the redirect target.
        /// </summary>
        public static Func<string, Task<string>> SignsIn(string user, string password) => async url =>
            (await Submit(url, await Http.GetStringAsync(url), user, password, "inloggen")).Location;

        // Posts the form of `page` (loaded from `url`); returns the redirect Location (null if the page stays) and the page.
        public static async Task<(string Location, string Page)> Submit(string url, string page, string user, string password, string action)
        {
            var fields = new System.Collections.Generic.Dictionary<string, string>();
            // Carries every hidden input over, HTML-decoded; the pattern matches only inputs
            // written in exactly this attribute order.
            foreach (Match m in Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]*)\" value=\"([^\"]*)\">"))
                fields[System.Net.WebUtility.HtmlDecode(m.Groups[1].Value)] = System.Net.WebUtility.HtmlDecode(m.Groups[2].Value);
            // Set after the hidden fields, so they replace any hidden field of the same name.
            fields["username"] = user;
            fields["password"] = password;
            fields["action"] = action;
            // A relative form action is resolved against the page URL. If no form matches, the
            // empty group resolves to the page URL itself.
            var target = new Uri(new Uri(url), Regex.Match(page, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
            using var response = await Http.PostAsync(target, new FormUrlEncodedContent(fields));
            // Location is null when the response is not a redirect, for example when the form page
            // is shown again.
            return (response.Headers.Location?.OriginalString, await response.Content.ReadAsStringAsync());
        }

        public static Task<string> Open(string url) => Http.GetStringAsync(url);

        // No network at all (no proxy, connectivity off when `switchOff`), until disposed.
        public static IDisposable NoNetwork(bool switchOff)
        {
            // The previous proxy host is kept so that disposing can restore it.
            var host = Java.Lang.JavaSystem.GetProperty("http.proxyHost");
            Java.Lang.JavaSystem.SetProperty("http.proxyHost", "");
            // With switchOff false, connectivity still reads as on while requests go without the
            // proxy; with true it reads as off too.
            Plugins.PhoneState.IsConnected = !switchOff;
            return System.Reactive.Disposables.Disposable.Create(() =>
            {
                Java.Lang.JavaSystem.SetProperty("http.proxyHost", host);
                // Disposal always sets connectivity back to on, whatever it was before.
                Plugins.PhoneState.IsConnected = true;
            });
        }
    }
}
