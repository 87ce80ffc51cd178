/*
 * Extends TimePicker with four bindable properties: a border flag, vertical and horizontal text
 * alignment, and a placeholder color. They are stored through GetValue and SetValue, so styles,
 * XAML and bindings can set them.
 */
using Xamarin.Forms;
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Controls
{
    public class CustomTimePicker : TimePicker
    {
        /// <summary>
        /// Defaults to true until a style, a binding or a setter changes it.
        /// </summary>
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create("HasBorder", typeof(bool), typeof(CustomTimePicker), true);

        /// <summary>
        /// Both alignment properties default to TextAlignment.Start.
        /// </summary>
        public static readonly BindableProperty VerticalTextAlignmentProperty =
            BindableProperty.Create("VerticalTextAlignment", typeof(TextAlignment), typeof(CustomTimePicker),
                TextAlignment.Start);

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(CustomTimePicker),
                TextAlignment.Start);

        /// <summary>
        /// Defaults to Colors.Grey900, read once when the static field is initialized.
        /// </summary>
        public static readonly BindableProperty PlaceHolderColorProperty =
            BindableProperty.Create("PlaceHolderColor", typeof(Color), typeof(CustomTimePicker), Colors.Grey900);

        /// <summary>
        /// Each wrapper reads and writes its bindable property, so a value set in code and one set
        /// by a binding share the same store.
        /// </summary>
        public bool HasBorder
        {
            get { return (bool)GetValue(HasBorderProperty); }
            set { SetValue(HasBorderProperty, value); }
        }

        public TextAlignment VerticalTextAlignment
        {
            get { return (TextAlignment)GetValue(VerticalTextAlignmentProperty); }
            set { SetValue(VerticalTextAlignmentProperty, value); }
        }

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }

        public Color PlaceHolderColor
        {
            get { return (Color)GetValue(PlaceHolderColorProperty); }
            set { SetValue(PlaceHolderColorProperty, value); }
        }
    }
}
