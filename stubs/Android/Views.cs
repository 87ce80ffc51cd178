// Stand-in for Mono.Android (not served): Android views, widgets, graphics and text as plain property holders.
// Nothing is drawn: the screen of the stand-in device is the Xamarin.Forms stand-in's text rendering.
using System;
using System.Collections.Generic;
using Android.Content;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int argb) { ToArgb = argb; }
        public Color(byte r, byte g, byte b, byte a) { ToArgb = (a << 24) | (r << 16) | (g << 8) | b; }
        public int ToArgb { get; }
        public byte A => (byte)(ToArgb >> 24);
        public byte R => (byte)(ToArgb >> 16);
        public byte G => (byte)(ToArgb >> 8);
        public byte B => (byte)ToArgb;
    }

    public class Typeface
    {
        public string Asset { get; private set; }
        /// <summary>
        /// Records the path without opening it; Android throws a RuntimeException when the font
        /// asset does not exist.
        /// </summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager assets, string path) => new Typeface { Asset = path };
    }

    public class RectF
    {
        public RectF(float left, float top, float right, float bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public float Left { get; }
        public float Top { get; }
        public float Right { get; }
        public float Bottom { get; }
    }

    public class Paint : IDisposable
    {
        public enum Style { Fill, Stroke, FillAndStroke }
        public Color Color { get; set; }
        public Style CurrentStyle { get; private set; }
        public void SetStyle(Style style) => CurrentStyle = style;
        public void Dispose() { }
    }

    public class Canvas : IDisposable
    {
        public int Width { get; set; }
        public int Height { get; set; }
        public void DrawRoundRect(RectF rect, float rx, float ry, Paint paint) { }
        public void Dispose() { }
    }
}

namespace Android.Graphics.Drawables
{
    public enum ShapeType { Rectangle, Oval, Line, Ring }

    public class Drawable { }

    public class GradientDrawable : Drawable
    {
        public ShapeType Shape { get; private set; }
        public float CornerRadius { get; private set; }
        public int StrokeWidth { get; private set; }
        public Android.Graphics.Color StrokeColor { get; private set; }
        public Android.Graphics.Color Color { get; private set; }
        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetStroke(int width, Android.Graphics.Color color) { StrokeWidth = width; StrokeColor = color; }
        public void SetColor(Android.Graphics.Color color) => Color = color;
    }
}

namespace Android.Views
{
    public enum ViewStates { Visible = 0, Invisible = 4, Gone = 8 }
    [Flags] public enum GravityFlags { Top = 48, Bottom = 80, Start = 8388611, End = 8388613, CenterHorizontal = 1, CenterVertical = 16 }
    public enum SoftInput { AdjustUnspecified = 0, AdjustResize = 16, AdjustPan = 32 }

    public class Window
    {
        public SoftInput SoftInputMode { get; private set; }
        public Android.Graphics.Color StatusBarColor { get; private set; }
        public void SetSoftInputMode(SoftInput mode) => SoftInputMode = mode;
        public void SetStatusBarColor(Android.Graphics.Color color) => StatusBarColor = color;
    }

    public class View : IDisposable
    {
        private readonly Dictionary<int, View> children = new Dictionary<int, View>();

        public View(Context context) { Context = context; }
        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }

        public Context Context { get; }
        public int Id { get; set; }
        public ViewStates Visibility { get; set; }
        public float Alpha { get; set; } = 1;
        public Android.Graphics.Drawables.Drawable Background { get; set; }
        public Android.Graphics.Color BackgroundColor { get; private set; }
        public ViewGroup.LayoutParams LayoutParameters { get; set; }
        public string ContentDescription { get; set; }
        public int MinWidth { get; private set; }
        public bool WillNotDraw { get; private set; }
        public int[] Padding { get; private set; } = new int[4];
        public Android.OS.IBinder WindowToken { get; set; }

        public void AddChild(int id, View child) { child.Id = id; children[id] = child; }
        /// <summary>
        /// Looks only at children added to this view with AddChild; Android's findViewById also
        /// matches the view itself and searches every descendant.
        /// </summary>
        public View FindViewById(int id) => children.TryGetValue(id, out var v) ? v : null;
        public T FindViewById<T>(int id) where T : View => FindViewById(id) as T;
        public void SetBackgroundColor(Android.Graphics.Color color) => BackgroundColor = color;
        public void SetBackground(Android.Graphics.Drawables.Drawable drawable) => Background = drawable;
        public void SetPadding(int left, int top, int right, int bottom) => Padding = new[] { left, top, right, bottom };
        public void SetMinWidth(int width) => MinWidth = width;
        public void SetWillNotDraw(bool willNotDraw) => WillNotDraw = willNotDraw;
        public virtual void Draw(Android.Graphics.Canvas canvas) { }
        public void Dispose() { }
    }

    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }

        public virtual void ChildDrawableStateChanged(View child) { }

        public class LayoutParams
        {
            public const int MatchParent = -1;
            public const int WrapContent = -2;
            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public int Width { get; }
            public int Height { get; }
        }
    }

    public class LayoutInflater
    {
        /// <summary>
        /// Returns an empty group whose Id is the resource and parses no layout; Android inflates
        /// the layout XML and throws for a resource that is not one.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => new ViewGroup(Android.App.Application.Context) { Id = resource };
    }
}

namespace Android.Views.InputMethods
{
    [Flags] public enum HideSoftInputFlags { None = 0, ImplicitOnly = 1, NotAlways = 2 }

    public class InputMethodManager
    {
        public bool IsAcceptingText { get; set; }

        public bool HideSoftInputFromWindow(Android.OS.IBinder windowToken, HideSoftInputFlags flags)
        {
            var wasShown = IsAcceptingText && windowToken != null;
            if (wasShown) IsAcceptingText = false;
            return wasShown;
        }
    }
}

namespace Android.Widget
{
    using Android.Views;

    public class TextView : View
    {
        public enum BufferType { Normal, Spannable, Editable }

        public TextView(Context context) : base(context) { }
        protected TextView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string Text { get; set; }
        public Android.Graphics.Typeface Typeface { get; set; }
        public Android.Graphics.Color TextColor { get; private set; }
        public Android.Graphics.Color HintTextColor { get; private set; }
        public float TextSize { get; private set; }
        /// <summary>
        /// Starts as single-line, whereas an Android TextView starts multi-line.
        /// </summary>
        public bool SingleLine { get; private set; } = true;
        public int MaxLines { get; private set; }
        public Android.Text.TextUtils.TruncateAt Ellipsize { get; set; }
        public Android.Text.Method.IMovementMethod MovementMethod { get; set; }
        public Android.Text.Util.MatchOptions AutoLinkMask { get; set; }
        public GravityFlags Gravity { get; set; }

        public void SetText(Java.Lang.ICharSequence text, BufferType type) => Text = text?.ToString();
        public void SetTextColor(Android.Graphics.Color color) => TextColor = color;
        public void SetHintTextColor(Android.Graphics.Color color) => HintTextColor = color;
        /// <summary>
        /// Keeps the size as given and ignores the unit; Android converts it to pixels, which its
        /// text size getter reports.
        /// </summary>
        public void SetTextSize(Android.Util.ComplexUnitType unit, float size) => TextSize = size;
        public void SetSingleLine(bool singleLine) => SingleLine = singleLine;
        public void SetMaxLines(int maxLines) => MaxLines = maxLines;
    }

    public class EditText : TextView
    {
        public EditText(Context context) : base(context) { }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public Android.Graphics.Color ColorFilter { get; private set; }
        public void SetColorFilter(Android.Graphics.Color color) => ColorFilter = color;
    }

    public class SearchView : ViewGroup
    {
        public SearchView(Context context) : base(context)
        {
            AddChild(context.Resources.GetIdentifier("android:id/search_mag_icon", null, null), new ImageView(context));
            AddChild(context.Resources.GetIdentifier("android:id/search_src_text", null, null), new EditText(context));
        }
    }

    public class ProgressBar : View
    {
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, Android.Util.IAttributeSet attrs) : base(context) { }
        public ProgressBar(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context) { }
        public ProgressBar(Context context, Android.Util.IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context) { }
        protected ProgressBar(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool Indeterminate { get; set; }
        public int Max { get; set; } = 100;
        public int Progress { get; set; }

        public virtual Android.OS.IParcelable OnSaveInstanceState() => new SavedState { Progress = Progress };
        public virtual void OnRestoreInstanceState(Android.OS.IParcelable state)
        {
            if (state is SavedState saved) Progress = saved.Progress;
        }

        private class SavedState : Android.OS.IParcelable
        {
            public int Progress { get; set; }
        }
    }

    public class ListView : ViewGroup
    {
        public ListView(Context context) : base(context) { }
        public bool FastScrollEnabled { get; set; }
        public int SelectedPosition { get; private set; }
        /// <summary>
        /// Jumps straight to the position and records it; Android animates the scroll.
        /// </summary>
        public void SmoothScrollToPosition(int position) => SelectedPosition = position;
        public bool Fling(int velocityY) => true;
        public void SetSelection(int position) => SelectedPosition = position;
    }
}

namespace Android.Webkit
{
    public class WebSettings
    {
        public bool SupportMultipleWindows { get; private set; }
        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public class WebView : Android.Views.ViewGroup
    {
        public WebView(Context context) : base(context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public int ContentHeight { get; set; }
    }

    public class WebViewClient
    {
        public WebViewClient() { }
        protected WebViewClient(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) { }
        public virtual void OnPageFinished(WebView view, string url) { }
    }
}

namespace Android.Text
{
    using System.Text.RegularExpressions;

    [Flags] public enum InputTypes { ClassText = 1, ClassNumber = 2, NumberFlagDecimal = 8192 }
    public enum FromHtmlOptions { ModeLegacy = 0, ModeCompact = 63 }
    [Flags] public enum SpanTypes { ExclusiveExclusive = 33 }

    public interface ISpanned : Java.Lang.ICharSequence
    {
        Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type);
        int GetSpanStart(Java.Lang.Object span);
        int GetSpanEnd(Java.Lang.Object span);
    }

    public interface ISpannable : ISpanned
    {
        void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags);
    }

    public class SpannableString : ISpannable
    {
        private readonly string text;
        private readonly List<(Java.Lang.Object span, int start, int end)> spans = new List<(Java.Lang.Object, int, int)>();

        public SpannableString(Java.Lang.ICharSequence source)
        {
            text = source?.ToString() ?? string.Empty;
            if (source is ISpanned spanned)
            {
                foreach (var span in spanned.GetSpans(0, text.Length, null))
                {
                    spans.Add((span, spanned.GetSpanStart(span), spanned.GetSpanEnd(span)));
                }
            }
        }

        public int Length() => text.Length;
        public override string ToString() => text;
        public Java.Lang.Object[] GetSpans(int start, int end, Java.Lang.Class type) =>
            spans.FindAll(s => s.start < end && s.end > start && (type == null || type.Type.IsInstanceOfType(s.span))).ConvertAll(s => s.span).ToArray();
        /// <summary>
        /// A span that was never set gives 0 here, from the default tuple, where Android's
        /// getSpanStart and getSpanEnd give -1.
        /// </summary>
        public int GetSpanStart(Java.Lang.Object span) => spans.Find(s => s.span == span).start;
        public int GetSpanEnd(Java.Lang.Object span) => spans.Find(s => s.span == span).end;
        /// <summary>
        /// No range check: Android throws IndexOutOfBoundsException for an end before the start or
        /// for bounds past the text.
        /// </summary>
        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            spans.RemoveAll(s => s.span == what);
            spans.Add((what, start, end));
        }
    }

    // Html.FromHtml: the text without its tags (the stand-in device draws no spans).
    public static class Html
    {
        public static ISpanned FromHtml(string source) => FromHtml(source, FromHtmlOptions.ModeLegacy);

        /// <summary>
        /// Tags are dropped without a trace, so &lt;br&gt; and &lt;p&gt; add no line breaks and
        /// links keep no URLSpan, unlike Android, which turns these into newlines and spans.
        /// </summary>
        public static ISpanned FromHtml(string source, FromHtmlOptions flags) =>
            new SpannableString(new Java.Lang.String(System.Net.WebUtility.HtmlDecode(Regex.Replace(source ?? string.Empty, "<[^>]*>", string.Empty))));
    }

    public static class TextUtils
    {
        public enum TruncateAt { Start, Middle, End, Marquee }
    }
}

namespace Android.Text.Style
{
    public class URLSpan : Java.Lang.Object
    {
        public URLSpan(string url) { URL = url; }
        public string URL { get; }
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod { }

    public class LinkMovementMethod : IMovementMethod
    {
        public static LinkMovementMethod Instance { get; } = new LinkMovementMethod();
    }

    public abstract class NumberKeyListener
    {
        public abstract string AcceptedChars { get; }
        public bool Accepts(string text) => text.IndexOfAny(AcceptedChars.ToCharArray()) >= 0 && text.Trim(AcceptedChars.ToCharArray()).Length == 0;
    }

    public class DigitsKeyListener : NumberKeyListener
    {
        private readonly string accepted;
        private DigitsKeyListener(string accepted) { this.accepted = accepted; }
        public override string AcceptedChars => accepted;
        public static DigitsKeyListener GetInstance(string accepted) => new DigitsKeyListener(accepted);
    }
}

namespace Android.Text.Util
{
    using System.Text.RegularExpressions;

    [Flags] public enum MatchOptions { WebUrls = 1, EmailAddresses = 2, PhoneNumbers = 4, All = 15 }

    public static class Linkify
    {
        /// <summary>
        /// The mask is ignored and only http and https URLs are found; Android's Linkify honours
        /// the mask and also links e-mail addresses, phone numbers and web addresses without a
        /// scheme.
        /// </summary>
        public static bool AddLinks(ISpannable text, MatchOptions mask)
        {
            var added = false;
            foreach (Match m in Regex.Matches(text.ToString(), @"https?://[^\s<>""]+"))
            {
                text.SetSpan(new Android.Text.Style.URLSpan(m.Value), m.Index, m.Index + m.Length, SpanTypes.ExclusiveExclusive);
                added = true;
            }
            return added;
        }
    }
}

namespace Android.Media { public class RingtoneManager { } }
namespace Android.Gms.Common { public class GoogleApiAvailability { } }
