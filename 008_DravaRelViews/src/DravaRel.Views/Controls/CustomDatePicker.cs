/*
 * A DatePicker that adds bindable settings for border, text alignment and placeholder color.
 * Nothing in this class reads them apart from their accessors. Defaults are: border on, Start
 * alignment on both axes, Grey900 colors and a width of 1. The one added behavior is re-measuring
 * the control whenever Date changes, so its size can follow the new date text.
 */
using Xamarin.Forms;
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Controls
{
    public class CustomDatePicker : DatePicker
    {
        /// <summary>
        /// HasBorder defaults to true, so callers must set it to false explicitly to clear it.
        /// </summary>
        public static readonly BindableProperty HasBorderProperty =
            BindableProperty.Create("HasBorder", typeof(bool), typeof(CustomDatePicker), true);

        public static readonly BindableProperty VerticalTextAlignmentProperty =
            BindableProperty.Create("VerticalTextAlignment", typeof(TextAlignment), typeof(CustomDatePicker),
                TextAlignment.Start);

        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create("HorizontalTextAlignment", typeof(TextAlignment), typeof(CustomDatePicker),
                TextAlignment.Start);

        public static readonly BindableProperty PlaceHolderColorProperty =
            BindableProperty.Create("PlaceHolderColor", typeof(Color), typeof(CustomDatePicker), Colors.Grey900);

        public static readonly BindableProperty BorderColorProperty =
            BindableProperty.Create("BorderColor", typeof(Color), typeof(CustomDatePicker), Colors.Grey900);

        /// <summary>
        /// The default is written as 1d because BindableProperty.Create checks that the default
        /// matches typeof(double); a plain int 1 would be rejected.
        /// </summary>
        public static readonly BindableProperty BorderWidthProperty =
            BindableProperty.Create("BorderWidth", typeof(double), typeof(CustomDatePicker), 1d);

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

        /// <summary>
        /// The base call runs first so normal change notification still happens. Any other property
        /// change leaves the measure untouched.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == DatePicker.DateProperty.PropertyName)
            {
                // A new date can format to text of a different width, for example a one-digit day
                // becoming a two-digit day, so the cached size is invalidated.
                InvalidateMeasure();
            }
        }
    }
}
