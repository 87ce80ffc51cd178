/*
 * A Picker that carries border and placeholder-color settings as bindable properties. The defaults
 * are: border on, Grey900 for both colors and a width of 1. Nothing in this class reads these
 * values apart from their accessors.
 */
using Xamarin.Forms;
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Controls
{
    public class CustomPicker : Picker
    {
        /// <summary>
        /// Unlike CustomEntry's HasBorder, this one uses the default binding mode rather than
        /// TwoWay.
        /// </summary>
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create("HasBorder", typeof(bool), typeof(CustomPicker), true);

        public static readonly BindableProperty PlaceHolderColorProperty =
            BindableProperty.Create("PlaceHolderColor", typeof(Color), typeof(CustomPicker), Colors.Grey900);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomPicker), Colors.Grey900);

        /// <summary>
        /// The 1d literal keeps the default's type equal to typeof(double), which
        /// BindableProperty.Create checks.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create("BorderWidth", typeof(double), typeof(CustomPicker), 1d);

        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public Color PlaceHolderColor
        {
            get { return (Color)GetValue(PlaceHolderColorProperty); }
            set { SetValue(PlaceHolderColorProperty, value); }
        }

        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public double BorderWidth
        {
            get { return (double)GetValue(BorderWidthProperty); }
            set { SetValue(BorderWidthProperty, value); }
        }
    }
}
