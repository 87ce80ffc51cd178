// Stand-in for Xamarin.Forms.Platform.Android (not served): Forms.Init, FormsAppCompatActivity and the renderer
// base classes. Renderers are registered and hold their native views' properties; the stand-in draws nothing.
using System;
using System.ComponentModel;
using Android.Content;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public class ExportRendererAttribute : Attribute
    {
        public ExportRendererAttribute(Type handler, Type target) { Handler = handler; Target = target; }
        public Type Handler { get; }
        public Type Target { get; }
    }

    public static class Forms
    {
        public static bool IsInitialized { get; private set; }
        public static Context Context { get; private set; }
        public static string[] Flags { get; private set; } = new string[0];

        /// <summary>
        /// Accepts flags at any time; Xamarin.Forms throws InvalidOperationException when SetFlags
        /// comes after Init.
        /// </summary>
        public static void SetFlags(params string[] flags) => Flags = flags;

        public static void Init(Context activity, global::Android.OS.Bundle bundle)
        {
            // Only keeps the context and marks the platform; Xamarin.Forms' Init also registers
            // the renderers and sets up device services.
            Context = activity;
            Device.RuntimePlatform = Device.Android;
            IsInitialized = true;
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private Application application;
        private bool started;

        public int ToolbarResource { get; set; }
        public int TabLayoutResource { get; set; }

        protected void LoadApplication(Application application)
        {
            // Only stores the application and sets Application.Current; Xamarin.Forms also builds
            // and shows its main page.
            this.application = application ?? throw new ArgumentNullException(nameof(application));
            Application.Current = application;
        }

        protected override void OnStart()
        {
            base.OnStart();
            if (application == null) return;
            if (!started) application.SendStart(); else application.SendResume();
            started = true;
        }

        protected override void OnStop()
        {
            base.OnStop();
            application?.SendSleep();
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Color color) =>
            new global::Android.Graphics.Color((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement) { OldElement = oldElement; NewElement = newElement; }
        public TElement OldElement { get; }
        public TElement NewElement { get; }
    }

    public class FormsTextView : global::Android.Widget.TextView
    {
        public FormsTextView(Context context) : base(context) { }
    }

    public class FormsEditText : global::Android.Widget.EditText
    {
        public FormsEditText(Context context) : base(context) { }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup where TElement : VisualElement
    {
        protected static readonly BindableProperty BackgroundColorProperty = VisualElement.BackgroundColorProperty;
        protected static readonly BindableProperty IsEnabledProperty = VisualElement.IsEnabledProperty;

        protected VisualElementRenderer(Context context) : base(context) { }

        public TElement Element { get; private set; }

        public void SetElement(TElement element)
        {
            var old = Element;
            if (old != null) old.PropertyChanged -= OnElementPropertyChanged;
            Element = element;
            if (element != null) element.PropertyChanged += OnElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TElement>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e) { }
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context) { }

        public TNativeView Control { get; private set; }
        protected bool AutoPackage { get; set; } = true;

        protected virtual TNativeView CreateNativeControl() => null;
        protected void SetNativeControl(TNativeView control) => Control = control;

        protected override void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            // The control is created but never added as a child of the renderer, unlike
            // Xamarin.Forms with AutoPackage on.
            if (e.NewElement != null && Control == null)
            {
                SetNativeControl(CreateNativeControl());
            }
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.TextView CreateNativeControl() => new FormsTextView(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null) Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Label.TextProperty.PropertyName && Control != null) Control.Text = Element.Text;
        }
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.ListView CreateNativeControl() => new global::Android.Widget.ListView(Context);
    }

    public abstract class EntryRendererBase<TControl> : ViewRenderer<Entry, TControl> where TControl : global::Android.Views.View
    {
        protected EntryRendererBase(Context context) : base(context) { }

        /// <summary>
        /// Ignores inputTypes and accepts digits only; Xamarin.Forms builds a listener that also
        /// allows the sign and the locale's decimal separator when the input types ask for them.
        /// </summary>
        protected virtual global::Android.Text.Method.NumberKeyListener GetDigitsKeyListener(global::Android.Text.InputTypes inputTypes) =>
            global::Android.Text.Method.DigitsKeyListener.GetInstance("1234567890");

        protected void UpdateHorizontalTextAlignment()
        {
            if (Control is global::Android.Widget.TextView text && Element != null)
            {
                text.Gravity = Element.HorizontalTextAlignment == TextAlignment.Center ? global::Android.Views.GravityFlags.CenterHorizontal
                    : Element.HorizontalTextAlignment == TextAlignment.End ? global::Android.Views.GravityFlags.End : global::Android.Views.GravityFlags.Start;
            }
        }
    }

    public class EntryRenderer : EntryRendererBase<FormsEditText>
    {
        public EntryRenderer(Context context) : base(context) { }
        protected override FormsEditText CreateNativeControl() => new FormsEditText(Context);
    }

    public class PickerRenderer : ViewRenderer<Picker, global::Android.Widget.EditText>
    {
        public PickerRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class TimePickerRenderer : ViewRenderer<TimePicker, global::Android.Widget.EditText>
    {
        public TimePickerRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, global::Android.Widget.EditText>
    {
        public DatePickerRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.EditText CreateNativeControl() => new global::Android.Widget.EditText(Context);
    }

    public class SearchBarRenderer : ViewRenderer<SearchBar, global::Android.Widget.SearchView>
    {
        public SearchBarRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.SearchView CreateNativeControl() => new global::Android.Widget.SearchView(Context);
    }

    public class ProgressBarRenderer : ViewRenderer<ProgressBar, global::Android.Widget.ProgressBar>
    {
        [Obsolete("Use the constructor with a context")]
        public ProgressBarRenderer() : base(global::Android.App.Application.Context) { }
        public ProgressBarRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.ProgressBar CreateNativeControl() => new global::Android.Widget.ProgressBar(Context);
    }

    public class ActivityIndicatorRenderer : ViewRenderer<ActivityIndicator, global::Android.Widget.ProgressBar>
    {
        [Obsolete("Use the constructor with a context")]
        public ActivityIndicatorRenderer() : base(global::Android.App.Application.Context) { }
        public ActivityIndicatorRenderer(Context context) : base(context) { }
        protected override global::Android.Widget.ProgressBar CreateNativeControl() => new global::Android.Widget.ProgressBar(Context) { Indeterminate = true };
    }

    public class WebViewRenderer : ViewRenderer<WebView, global::Android.Webkit.WebView>
    {
        [Obsolete("Use the constructor with a context")]
        public WebViewRenderer() : base(global::Android.App.Application.Context) { }
        public WebViewRenderer(Context context) : base(context) { }

        public global::Android.Webkit.WebViewClient WebViewClient { get; private set; }

        protected override global::Android.Webkit.WebView CreateNativeControl() => new global::Android.Webkit.WebView(Context);
        protected virtual global::Android.Webkit.WebViewClient GetWebViewClient() => new FormsWebViewClient(this);

        protected override void OnElementChanged(ElementChangedEventArgs<WebView> e)
        {
            base.OnElementChanged(e);
            // The client is kept in WebViewClient but never set on Control, unlike Xamarin.Forms,
            // which installs it on the native WebView.
            if (e.NewElement != null) WebViewClient = GetWebViewClient();
        }
    }

    public class FormsWebViewClient : global::Android.Webkit.WebViewClient
    {
        public FormsWebViewClient(WebViewRenderer renderer) { Renderer = renderer; }
        protected FormsWebViewClient(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public WebViewRenderer Renderer { get; }
    }

    public class ViewCellRenderer
    {
        public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            item.PropertyChanged += OnCellPropertyChanged;
            return GetCellCore(item, convertView, parent, context);
        }

        /// <summary>
        /// Returns an empty view group and ignores convertView; Xamarin.Forms reuses convertView
        /// and renders the cell's view into it.
        /// </summary>
        protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context) =>
            new global::Android.Views.ViewGroup(context);

        protected virtual void OnCellPropertyChanged(object sender, PropertyChangedEventArgs e) { }
    }
}
