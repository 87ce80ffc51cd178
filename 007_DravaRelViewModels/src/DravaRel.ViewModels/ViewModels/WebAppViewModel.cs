/*
 * Builds the address of a web page hosted inside the app and exposes it for a web view. Initialize
 * handles one of two cases. A refresh request calls the RefreshWebView callback on iOS only.
 * Otherwise the "moduleUrl" and "componentName" parameters are required, and the method composes a
 * URL on the configured domain. That URL carries both values, a dark-mode flag when the system
 * theme is dark, and any extra parameters as camel-cased JSON. The view must assign RefreshWebView
 * before an iOS refresh request arrives.
 */
using DravaRel.Models.Config;
using DravaRel.Utils.Http.Interfaces;
using DravaRel.ViewModels.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Web;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public class WebAppViewModel : ViewModelBase
    {
        private readonly IIdentityAccessManagementConfig identityAccessManagementConfig;

        private string _title;
        private string _url;
        private Uri _moduleUri;
        private string _componentName;
        /// <summary>
        /// Compact JSON with camel-case names, used only to serialize the extra parameters into the
        /// URL.
        /// </summary>
        private readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.None,
            ContractResolver = new DefaultContractResolver
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            }
        };
        /// <summary>
        /// Starts as an empty array rather than null, so Parameters reads as empty when no
        /// "parameters" value was passed.
        /// </summary>
        private KeyValuePair<string, string>[] _parameters = new KeyValuePair<string, string>[0];

        public WebAppViewModel(IAuthHttpClient authHttpClient, IIdentityAccessManagementConfig identityAccessManagementConfig, Models.IModel model, IServices services)
            : base(model, services)
        {
            AuthHttpClient = authHttpClient;
            this.identityAccessManagementConfig = identityAccessManagementConfig;
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public string Url
        {
            get => _url;
            private set
            {
                if (string.Equals(_url, value, StringComparison.Ordinal)) return;
                _url = value;
                OnPropertyChanged();
            }
        }

        public Uri ModuleUrl
        {
            get => _moduleUri;
            private set
            {
                if (_moduleUri == value) return;
                _moduleUri = value;
                OnPropertyChanged();
            }
        }

        public string ComponentName
        {
            get => _componentName;
            private set
            {
                if (string.Equals(_componentName, value, StringComparison.Ordinal)) return;
                _componentName = value;
                OnPropertyChanged();
            }
        }

        public KeyValuePair<string, string>[] Parameters
        {
            get => _parameters;
            private set
            {
                // Arrays compare by reference here, so a new array holding the same pairs still
                // raises a change.
                if (Equals(Parameters, value)) return;
                _parameters = value;
                OnPropertyChanged();
            }
        }

        public IAuthHttpClient AuthHttpClient { get; }
        public IDialogService DialogService => Services.UI.DialogService;

        private Action _refreshWebView;
        public Action RefreshWebView
        {
            get => _refreshWebView;
            set
            {
                if (Equals(_refreshWebView, value)) return;
                _refreshWebView = value;
                OnPropertyChanged();
            }
        }

        public bool DarkMode => Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark;

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // A refresh request returns early and leaves Url, ModuleUrl and ComponentName as they
            // were. Only iOS reloads through the callback; on other platforms the request does
            // nothing.
            if (parameters.ContainsKey("refresh"))
            {
                // The platform name is lower-cased before the comparison, so "iOS" matches.
                if (Services.DeviceInfo.GetPlatformName().ToLower() == "ios")
                {
                    RefreshWebView();
                }
                return Observable.Return(Unit.Default);
            }
            if (parameters.TryGetValue("moduleUrl", out string moduleUrl) && parameters.TryGetValue("componentName", out string componentName))
            {
                // new Uri throws on a relative or malformed moduleUrl before ComponentName and Url
                // are set.
                ModuleUrl = new Uri(moduleUrl);
                ComponentName = componentName;
                var url = $"https://app.{identityAccessManagementConfig.Domain}/web-in-app";
                url += $"?module={HttpUtility.UrlEncode(moduleUrl)}&component={HttpUtility.UrlEncode(componentName)}";
                
                if (DarkMode)
                {
                    // Interpolating the bool gives "True", so the query gains "&darkmode=True". In
                    // light mode the parameter is left out entirely.
                    url += $@"&darkmode={DarkMode}";
                }

                if (parameters.TryGetValue("parameters", out KeyValuePair<string,string>[] additionalParameters))
                {
                    Parameters = additionalParameters;

                    // All extra pairs travel as one URL-encoded JSON string under a single
                    // "parameters" key.
                    url += $"&parameters={HttpUtility.UrlEncode(JsonConvert.SerializeObject(additionalParameters, jsonSettings))}";
                }

                Url = url;
            }
            else
            {
                // If either required value is missing, navigation fails with an exception instead
                // of showing a half-built URL.
                throw new ArgumentException("Both 'moduleUrl' and 'componentName' are required as NavigationParameters.");
            }
            // The title is optional and stays unchanged when not passed.
            if (parameters.TryGetValue("title", out string title))
            {
                Title = title;
            }
            return Observable.Return(Unit.Default);
        }
    }
}
