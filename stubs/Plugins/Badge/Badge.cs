// Stand-in for Plugin.Badge (not served): a small view whose content is a label showing BadgeText.
using Xamarin.Forms;

namespace Plugin.Badge.Abstractions
{
    public class Badge : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(Badge), string.Empty,
                propertyChanged: (b, o, n) => ((Badge)b).label.Text = (string)n);

        public static readonly BindableProperty BadgeFontSizeProperty =
            BindableProperty.Create(nameof(BadgeFontSize), typeof(double), typeof(Badge), 10d,
                propertyChanged: (b, o, n) => ((Badge)b).label.FontSize = (double)n);

        public static readonly BindableProperty BadgeTextColorProperty =
            BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(Badge), Color.White,
                propertyChanged: (b, o, n) => ((Badge)b).label.TextColor = (Color)n);

        private readonly Label label = new Label();

        public Badge() => Content = label;

        public string BadgeText { get => (string)GetValue(BadgeTextProperty); set => SetValue(BadgeTextProperty, value); }
        public double BadgeFontSize { get => (double)GetValue(BadgeFontSizeProperty); set => SetValue(BadgeFontSizeProperty, value); }
        public Color BadgeTextColor { get => (Color)GetValue(BadgeTextColorProperty); set => SetValue(BadgeTextColorProperty, value); }
    }
}
