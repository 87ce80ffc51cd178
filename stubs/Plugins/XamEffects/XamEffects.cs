// Stand-in for XamEffects (not served): BorderView is a ContentView with border settings; TouchEffect.Color only
// holds the ripple colour; Commands.Tap/TapParameter put a TapGestureRecognizer on the view, so a tap on it runs
// the command the way Xamarin.Forms taps do.
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamEffects
{
    /// <summary>
    /// These three properties are only stored. Nothing here draws the border or rounds the corners,
    /// while the real BorderView renders them on each platform.
    /// </summary>
    public class BorderView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(BorderView), 0d);

        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create(nameof(BorderWidth), typeof(double), typeof(BorderView), 0d);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(BorderView), Color.Default);

        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public double BorderWidth { get => (double)GetValue(BorderWidthProperty); set => SetValue(BorderWidthProperty, value); }
        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }
    }

    public static class TouchEffect
    {
        public static readonly BindableProperty ColorProperty =
            BindableProperty.CreateAttached("Color", typeof(Color), typeof(TouchEffect), Color.Default);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);
        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);
    }

    /// <summary>
    /// Only Tap and TapParameter exist here; the real class also offers long-tap commands.
    /// </summary>
    public static class Commands
    {
        public static readonly BindableProperty TapProperty =
            BindableProperty.CreateAttached("Tap", typeof(ICommand), typeof(Commands), null,
                propertyChanged: (b, o, n) => Recognizer(b).Command = (ICommand)n);

        public static readonly BindableProperty TapParameterProperty =
            BindableProperty.CreateAttached("TapParameter", typeof(object), typeof(Commands), null,
                propertyChanged: (b, o, n) => Recognizer(b).CommandParameter = n);

        public static ICommand GetTap(BindableObject view) => (ICommand)view.GetValue(TapProperty);
        public static void SetTap(BindableObject view, ICommand value) => view.SetValue(TapProperty, value);
        public static object GetTapParameter(BindableObject view) => view.GetValue(TapParameterProperty);
        public static void SetTapParameter(BindableObject view, object value) => view.SetValue(TapParameterProperty, value);

        private static readonly ConditionalWeakTable<View, TapGestureRecognizer> recognizers = new ConditionalWeakTable<View, TapGestureRecognizer>();

        private static TapGestureRecognizer Recognizer(BindableObject bindable)
        {
            if (!(bindable is View view))
                return new TapGestureRecognizer();
            return recognizers.GetValue(view, v =>
            {
                var recognizer = new TapGestureRecognizer();
                v.GestureRecognizers.Add(recognizer);
                return recognizer;
            });
        }
    }
}
