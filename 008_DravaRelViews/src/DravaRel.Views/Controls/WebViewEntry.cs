/*
 * Web view that renders bound HTML text and shows the placeholder instead while the text is empty.
 * Setting Text or Placeholder calls ShowHtml, which rebuilds the HtmlWebViewSource and copies Text
 * into ParsedHtml. ParsedHtml only flows outward to the bound source. UpdateText hands the bound
 * source a delegate it can await to copy Text into ParsedHtml again. Taps anywhere on the view are
 * raised again as the Tapped event.
 */
using System;
using System.Threading.Tasks;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class WebViewEntry : WebView
    {
        /// <summary>
        /// Two-way, so edits made by the bound source and by the control both reach the other side.
        /// Every change re-renders through ShowHtml.
        /// </summary>
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(WebViewEntry), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((WebViewEntry)b).ShowHtml());

        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(WebViewEntry), null,
                propertyChanged: (b, o, n) => ((WebViewEntry)b).ShowHtml());

        public static readonly BindableProperty ParsedHtmlProperty =
            BindableProperty.Create(nameof(ParsedHtml), typeof(string), typeof(WebViewEntry), null, BindingMode.OneWayToSource);

        /// <summary>
        /// The defaultValueCreator builds a delegate per control instance, bound to that instance's
        /// OnUpdateText. OneWayToSource pushes that delegate to the bound property without any
        /// setter being called.
        /// </summary>
        public static readonly BindableProperty UpdateTextProperty =
            BindableProperty.Create(nameof(UpdateText), typeof(Func<Task>), typeof(WebViewEntry), null, BindingMode.OneWayToSource,
                defaultValueCreator: b => new Func<Task>(((WebViewEntry)b).OnUpdateText));

        public static readonly BindableProperty IsEditableProperty =
            BindableProperty.Create(nameof(IsEditable), typeof(bool), typeof(WebViewEntry), true);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(WebViewEntry), Colors.Grey900);

        public static readonly BindableProperty LinkColorProperty =
            BindableProperty.Create(nameof(LinkColor), typeof(Color), typeof(WebViewEntry), Colors.PrimaryDefault);

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(WebViewEntry), 14d);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public string Placeholder
        {
            get => (string)GetValue(PlaceholderProperty);
            set => SetValue(PlaceholderProperty, value);
        }

        public string ParsedHtml
        {
            get => (string)GetValue(ParsedHtmlProperty);
            set => SetValue(ParsedHtmlProperty, value);
        }

        public Func<Task> UpdateText
        {
            get => (Func<Task>)GetValue(UpdateTextProperty);
            set => SetValue(UpdateTextProperty, value);
        }

        public bool IsEditable
        {
            get => (bool)GetValue(IsEditableProperty);
            set => SetValue(IsEditableProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public Color LinkColor
        {
            get => (Color)GetValue(LinkColorProperty);
            set => SetValue(LinkColorProperty, value);
        }

        [TypeConverter(typeof(FontSizeConverter))]
        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public event EventHandler Tapped;

        public WebViewEntry()
        {
            var tap = new TapGestureRecognizer();
            // The event is raised again with the entry as sender rather than the recognizer, so
            // handlers see this control.
            tap.Tapped += (s, e) => Tapped?.Invoke(this, e);
            GestureRecognizers.Add(tap);
        }

        private void ShowHtml()
        {
            // The placeholder is used only when Text is null or empty. For example, Text "" with
            // Placeholder "Notitie" renders "Notitie", and with both null an empty page is
            // rendered.
            Source = new HtmlWebViewSource { Html = string.IsNullOrEmpty(Text) ? Placeholder ?? string.Empty : Text };
            // ParsedHtml always takes Text, never the placeholder, so placeholder content is not
            // written back to the bound source. A null Text becomes an empty string.
            ParsedHtml = Text ?? string.Empty;
        }

        private Task OnUpdateText()
        {
            // The copy is synchronous, so an already completed task is returned.
            ParsedHtml = Text ?? string.Empty;
            return Task.CompletedTask;
        }
    }
}
