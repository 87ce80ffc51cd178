/*
 * Renders WebViewEntry on Android with multiple windows switched off in the native WebView, the
 * element's background colour mirrored onto it, and a custom client. When a page finishes loading
 * and the element's HorizontalOptions expand, the client waits briefly for the WebView to report a
 * content height. It then copies that height into the element's HeightRequest. The background
 * colour is applied on attach and again whenever BackgroundColor changes.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Runtime;
using Android.Webkit;
using DravaRel.Android.Shared.Renderers;
using DravaRel.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(WebViewEntry), typeof(WebViewEntryRenderer))]
namespace DravaRel.Android.Shared.Renderers
{
    /// <summary>
    /// See https://stackoverflow.com/questions/35040748/xamarin-webview-android-use-c-sharp-goforwardbutton-click-event-handler-to-l
    /// Not full supportd "This mode is only supported with Android Nougat (API 24, from
    /// Build.VERSION_CODES.N) and above(e.g.Build.VERSION.SDK_INT >= Build.VERSION_CODES.N)
    /// returns false for an app built using an older version of the Android API."
    /// https://developer.android.com/reference/android/webkit/WebView#setSupportMultipleWindows(boolean)
    /// </summary>
    public sealed class WebViewEntryRenderer : WebViewRenderer
    {
        #region Constructors

        public WebViewEntryRenderer(Context context)
                    : base(context)
        { }

        [Obsolete]
        public WebViewEntryRenderer() : base()
        {
        }
        #endregion

        protected override global::Android.Webkit.WebView CreateNativeControl()
        {
            var Control = new global::Android.Webkit.WebView(Context);

            Control.Settings.SetSupportMultipleWindows(false);

            return Control;
        }
        protected override WebViewClient GetWebViewClient()
        {
            // Element is read when the client is created. If it is not a WebViewEntry, the as-cast
            // gives null and the client skips the height step.
            return new WebViewEntryClient(this, Element as WebViewEntry);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
            base.OnElementChanged(e);

            {
                if (e.NewElement != null)
                {
                    var Control = base.Control;
                    // Copies the Forms background colour to the native view on attach; later
                    // changes are handled in OnElementPropertyChanged.
                    Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                Control.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
            }
        }

        private class WebViewEntryClient : FormsWebViewClient
        {
            /// <summary>
            /// Captured once at construction and not updated if the renderer later shows another
            /// element.
            /// </summary>
            readonly WebViewEntry element;

            public WebViewEntryClient(WebViewEntryRenderer renderer, WebViewEntry entry) : base(renderer)
            {
                this.element = entry;
            }

            /// <summary>
            /// The JNI wrapping constructor leaves element null, so a client built this way only
            /// calls the base OnPageFinished.
            /// </summary>
            protected WebViewEntryClient(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
            {
            }

            /// <summary>
            /// Being async void, its exceptions after an await do not reach the caller. Only
            /// ObjectDisposedException is caught, for example when the view is disposed during a
            /// delay.
            /// </summary>
            public override async void OnPageFinished(global::Android.Webkit.WebView view, string url)
            {
                try
                {

                    if (element != null)
                    {
                        if (element.HorizontalOptions.Expands)
                        {
                            // The post-decrement allows at most 10 waits of 100 ms, about one
                            // second in all. If the height is still 0 after that, HeightRequest is
                            // set to 0.
                            int timeout = 10;
                            while (view.ContentHeight == 0 && timeout-- > 0)
                            {
                                await Task.Delay(100);
                            }
                            element.HeightRequest = view.ContentHeight;
                        }
                    }

                    // The base handler runs only after the height wait, so it can be delayed by up
                    // to about a second.
                    base.OnPageFinished(view, url);
                }
                catch (ObjectDisposedException)
                {
                    // Page disposed, ignore
                }
            }
        }
    }
}
