/*
 * Layout subclasses that only add colour properties for a stroke or border, each defaulting to
 * Color.Default; nothing in this file draws with them.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class RoundedBorderStackLayout : StackLayout
    {
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(RoundedBorderStackLayout), Color.Default);

        public Color Stroke
        {
            get => (Color) GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }
    }

    /// <summary>
    /// Unlike RoundedBorderStackLayout, this wraps a single Content view instead of stacking
    /// children.
    /// </summary>
    public class RoundedStroke : ContentView
    {
        public static readonly BindableProperty StrokeProperty =
            BindableProperty.Create(nameof(Stroke), typeof(Color), typeof(RoundedStroke), Color.Default);

        public Color Stroke
        {
            get => (Color) GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }
    }

    /// <summary>
    /// Arranges its children the way StackLayout does; the only addition is the stored BorderColor.
    /// </summary>
    public class WrapLayout : StackLayout
    {
        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(WrapLayout), Color.Default);

        public Color BorderColor
        {
            get => (Color) GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
