/*
 * A Label preset as a small, centred badge that also carries a corner radius, a background colour,
 * a border colour and a disabled colour as bindable properties. The constructor fixes the label's
 * own font, alignment and height. The four extra properties only store values set from XAML,
 * styles or bindings, and nothing in this class draws with them.
 */
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class RoundedBorderLabel : Label
    {
        /// <summary>
        /// The radius defaults to 4.0.
        /// </summary>
        public static readonly BindableProperty CurvedCornerRadiusProperty =
            BindableProperty.Create(nameof(CurvedCornerRadius), typeof(double), typeof(RoundedBorderLabel), 4.0);

        public static readonly BindableProperty CurvedBackgroundColorProperty =
            BindableProperty.Create(nameof(CurvedBackgroundColor), typeof(Color), typeof(RoundedBorderLabel), Color.Transparent);

        public static readonly BindableProperty CurvedBorderColorProperty =
            BindableProperty.Create(nameof(CurvedBorderColor), typeof(Color), typeof(RoundedBorderLabel), Color.Default);

        /// <summary>
        /// The default comes from Colors.Grey600 in the imported extensions namespace.
        /// </summary>
        public static readonly BindableProperty DisabledColorProperty =
            BindableProperty.Create(nameof(DisabledColor), typeof(Color), typeof(RoundedBorderLabel), Colors.Grey600);

        /// <summary>
        /// These values are set in the constructor, so values assigned to the instance later, such
        /// as XAML attributes, replace them.
        /// </summary>
        public RoundedBorderLabel()
        {
            // Reset inherited attributes
            FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

            HorizontalTextAlignment = TextAlignment.Center;
            VerticalTextAlignment = TextAlignment.Center;

            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.Center;

            // A fixed 24-unit height request, with both alignments centred, keeps the micro-size
            // text in the middle of that band.
            HeightRequest = 24;
        }

        public double CurvedCornerRadius
        {
            get => (double) GetValue(CurvedCornerRadiusProperty);
            set =>  SetValue(CurvedCornerRadiusProperty, value);
        }

        public Color CurvedBackgroundColor
        {
            get => (Color) GetValue(CurvedBackgroundColorProperty);
            set => SetValue(CurvedBackgroundColorProperty, value);
        }

        public Color CurvedBorderColor
        {
            get => (Color) GetValue(CurvedBorderColorProperty);
            set => SetValue(CurvedBorderColorProperty, value);
        }

        public Color DisabledColor
        {
            get { return (Color)GetValue(DisabledColorProperty); }
            set { SetValue(DisabledColorProperty, value); }
        }
    }
}
