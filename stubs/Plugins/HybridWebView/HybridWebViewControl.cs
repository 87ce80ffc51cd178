// Stand-in for Plugin.HybridWebView (not served): a view that holds its Source and UserAgent, raises
// OnNavigationStarted when Source changes (Cancel keeps the old page, OffloadOntoDevice hands the URL to the
// phone, see Plugins.PhoneState.OpenedUrls), records injected JavaScript (InjectedScripts) and lets a host or test
// call the page's registered local callbacks (InvokeLocalCallback).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.HybridWebView.Shared.Delegates;
using Plugins;
using Xamarin.Forms;

namespace Plugin.HybridWebView.Shared.Delegates
{
    public class DecisionHandlerDelegate : EventArgs
    {
        public string Uri { get; set; }
        public bool Cancel { get; set; }
        public bool OffloadOntoDevice { get; set; }
    }
}

namespace Plugin.HybridWebView.Shared
{
    public class HybridWebViewControl : View
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(string), typeof(HybridWebViewControl), null,
                propertyChanged: (b, o, n) => ((HybridWebViewControl)b).OnSourceChanged((string)o, (string)n));

        public static readonly BindableProperty UserAgentProperty =
            BindableProperty.Create(nameof(UserAgent), typeof(string), typeof(HybridWebViewControl));

        private readonly Dictionary<string, Action<string>> callbacks = new Dictionary<string, Action<string>>();
        private readonly List<string> injectedScripts = new List<string>();
        private bool reverting;

        public string Source { get => (string)GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        /// <summary>
        /// Only stored in this stub; no page is loaded with it.
        /// </summary>
        public string UserAgent { get => (string)GetValue(UserAgentProperty); set => SetValue(UserAgentProperty, value); }

        public IReadOnlyList<string> InjectedScripts => injectedScripts.ToArray();

        public event EventHandler<DecisionHandlerDelegate> OnNavigationStarted;

        public void AddLocalCallback(string functionName, Action<string> action) => callbacks[functionName] = action;

        public void RemoveLocalCallback(string functionName) => callbacks.Remove(functionName);

        /// <summary>
        /// The script is only recorded, never run, so the task always gives an empty string rather
        /// than the script's result.
        /// </summary>
        public Task<string> InjectJavascriptAsync(string js)
        {
            injectedScripts.Add(js);
            return Task.FromResult(string.Empty);
        }

        public bool InvokeLocalCallback(string functionName, string data)
        {
            if (!callbacks.TryGetValue(functionName, out var callback))
                return false;
            callback(data);
            return true;
        }

        private void OnSourceChanged(string oldSource, string newSource)
        {
            if (reverting || string.IsNullOrEmpty(newSource))
                return;
            var decision = new DecisionHandlerDelegate { Uri = newSource };
            OnNavigationStarted?.Invoke(this, decision);
            if (decision.OffloadOntoDevice)
                PhoneState.RecordUrl(newSource);
            if (decision.Cancel || decision.OffloadOntoDevice)
            {
                reverting = true;
                Source = oldSource;
                reverting = false;
            }
        }
    }
}
