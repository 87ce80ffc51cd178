/*
 * Hosts a hybrid web view that runs a web module inside a native page and connects it to the app.
 * The constructor registers JavaScript callbacks for navigation and access tokens. When the
 * binding context changes, the view model receives a RefreshWebView delegate that injects the
 * dark-mode flag and then requests a data refresh. OnAppearing calls that delegate on every
 * appearance except the first, and system theme changes are injected as they happen.
 * OnNavigationStarted hands URIs outside the listed hosts, and redirect pages, to the device, and
 * page removal unsubscribes from theme changes.
 */
using DravaRel.ViewModels;
using DravaRel.ViewModels.Services;
using DravaRel.Models.Config;
using System;
using System.Collections.Generic;
using System.Threading;
using Xamarin.Forms;
using Newtonsoft.Json;
using Prism.Navigation;

using Xamarin.Essentials;
using Plugin.HybridWebView.Shared;
using Plugin.HybridWebView.Shared.Delegates;

namespace DravaRel.Views.Pages
{
    /// <summary>
    /// JSON payload of the navigateToScreen callback, deserialized by Json.NET into these
    /// properties.
    /// </summary>
    internal class NavigationRequest
    {
        public string ModuleUrl { get; set; }
        public string ComponentName { get; set; }
        public string Title { get; set; }
        public KeyValuePair<string, string>[] Parameters { get; set; }

        public NavigationParameters ToNavigationParams(Uri source)
        {
            return new NavigationParameters
            {
                { "moduleUrl", new Uri(source, ModuleUrl).ToString() },
                { "componentName", ComponentName },
                { "title", Title },
                { "parameters", Parameters }
            };
        }
    }

    public partial class WebAppPage : ContentPage
    {
        readonly IActivityService activityService;
        readonly IIdentityAccessManagementConfig identityAccessManagementConfig;

        /// <summary>
        /// Cleared by the first OnAppearing, so only later appearances trigger RefreshWebView.
        /// </summary>
        bool skipFirstRefresh = true;

        public WebAppPage(IActivityService activityService, IIdentityAccessManagementConfig identityAccessManagementConfig)
        {
            InitializeComponent();
            this.activityService = activityService;
            this.identityAccessManagementConfig = identityAccessManagementConfig;

            // Navigates by this page's own type name and passes the requested module resolved
            // against the current ModuleUrl; the work is posted to the main thread because
            // navigation touches the UI.
            webview.AddLocalCallback("navigateToScreen", input =>
            {
                var parameters = JsonConvert.DeserializeObject<NavigationRequest>(input);

                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ViewModel?.Services.UI.NavigationService.NavigateAsync(GetType().Name, parameters.ToNavigationParams(ViewModel?.ModuleUrl), fromOutside: true);
                });
            });
            webview.AddLocalCallback("navigateBack", input =>
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await ViewModel?.Services.UI.NavigationService.GoBackAsync(fromOutside: true);
                });
            });
            // The token is placed inside a single-quoted JavaScript string literal passed to
            // setAccessToken.
            webview.AddLocalCallback("getAccessToken", async _ =>
            {
                var accessToken = await ViewModel.AuthHttpClient.GetOrRefreshAccessTokenAsync(CancellationToken.None);
                await webview.InjectJavascriptAsync($"setAccessToken('{accessToken}');");
            });

            // The application holds this handler, and with it the page, until OnParentSet removes
            // it.
            Application.Current.RequestedThemeChanged += OnRequestedThemeChanged;
        }

        private void OnRequestedThemeChanged(object o, AppThemeChangedEventArgs e)
        {
            var darkMode = e.RequestedTheme == OSAppTheme.Dark ? "true" : "false";

            Device.BeginInvokeOnMainThread(async () => await webview.InjectJavascriptAsync($"setDarkMode({darkMode});"));
        }

        public WebAppViewModel ViewModel => BindingContext as WebAppViewModel;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (ViewModel != null)
            {
                webview.UserAgent = ViewModel.AuthHttpClient.UserAgent;
                // Dark mode is injected before the refresh request, so the page already has the
                // current theme when it reloads its data.
                ViewModel.RefreshWebView = async () =>
                {
                    var darkMode = ViewModel.DarkMode ? "true" : "false";
                    await webview.InjectJavascriptAsync($"setDarkMode({darkMode});");
                    
                    await webview.InjectJavascriptAsync($"requestDataRefresh();");
                };
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the page has left the visual tree, so the handler is detached
            // and the web view is blanked.
            if (Parent == null)
            {
                Application.Current.RequestedThemeChanged -= OnRequestedThemeChanged;
                webview.Source = "about:blank";
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Resize is set while this page is visible; OnDisappearing switches back to Pan.
            activityService.AdjustSoftInputMode(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Resize);

            if (skipFirstRefresh)
            {
                skipFirstRefresh = false;
            }
            else
            {
                ViewModel?.RefreshWebView();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            activityService.AdjustSoftInputMode(Xamarin.Forms.PlatformConfiguration.AndroidSpecific.WindowSoftInputModeAdjust.Pan);
        }

        private void OnNavigationStarted(object sender, DecisionHandlerDelegate e)
        {
            // A string that fails to parse leaves the decision unchanged, so the navigation
            // proceeds as it would by default.
            if (Uri.TryCreate(e.Uri, UriKind.RelativeOrAbsolute, out var uri))
            {
                if (!IsMagisterHost(uri))
                {
                    e.OffloadOntoDevice = true;
                }
                else if (IsRedirectUri(uri))
                {
                    // Directly linking to an iOS Universal Link will NOT work, 
                    // so we need to transform it to our URI scheme first:
                    if (Device.RuntimePlatform == Device.iOS)
                    {
                        e.Cancel = true;
                        Device.BeginInvokeOnMainThread(async () =>
                            await Launcher.OpenAsync(new Uri($"{identityAccessManagementConfig.RedirectUri.Scheme}://{uri.OriginalString}")));
                    }
                    else // Android can process the Uri cheerfully
                    {
                        e.OffloadOntoDevice = true;
                    }
                }
            }
        }

        bool IsMagisterHost(Uri uri)
        {
            return IsHostOrSubdomain(uri, "portal.example") ||
                   IsHostOrSubdomain(uri, "acc-environment.example") ||
                   IsHostOrSubdomain(uri, "test-environment.example") ||
                   IsHostOrSubdomain(uri, "dev-environment.example");
        }

        /// <summary>
        /// The leading dot makes a.portal.example match while otherportal.example does not.
        /// </summary>
        private static bool IsHostOrSubdomain(Uri uri, string domain)
        {
            var host = uri.DnsSafeHost;
            return host.Equals(domain, StringComparison.OrdinalIgnoreCase) ||
                   host.EndsWith("." + domain, StringComparison.OrdinalIgnoreCase);
        }
        bool IsRedirectUri(Uri uri)
        {
            // Only the lowercased path is compared, so the host, query and fragment do not affect
            // the result.
            return uri.AbsolutePath.ToLowerInvariant() == "/redirect.html";
        }
    }
}
