/*
 * Bindable converter from a nullable bool to one of three colors. TrueColor is used for true,
 * FalseColor for false and DefaultColor for null. Because the colors are bindable properties on a
 * BindableObject, XAML can set or bind them. The two-color constructor leaves DefaultColor at its
 * registered default. ConvertBack reverses the mapping by testing DefaultColor first and then
 * TrueColor.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class BoolToColorConverter : BindableObject, IValueConverter
    {
        public BoolToColorConverter()
        {
        }

        public BoolToColorConverter(Color truePart, Color falsePart)
        {
            TrueColor = truePart;
            FalseColor = falsePart;
        }

        /// <summary>
        /// The registered defaults apply when a color is never set: Blue for true, Gray for false
        /// and Gray for null.
        /// </summary>
        public static readonly BindableProperty TrueColorProperty = BindableProperty.Create("TrueColor", typeof(Color), typeof(BoolToColorConverter), Color.Blue, BindingMode.OneWay);

        public static readonly BindableProperty FalseColorProperty = BindableProperty.Create("FalseColor", typeof(Color), typeof(BoolToColorConverter), Color.Gray, BindingMode.OneWay);

        public static readonly BindableProperty DefaultColorProperty = BindableProperty.Create("DefaultColor", typeof(Color), typeof(BoolToColorConverter), Color.Gray, BindingMode.OneWay);

        public Color TrueColor
        {
            set => SetValue(TrueColorProperty, value);
            get => (Color)GetValue(TrueColorProperty);
        }

        public Color FalseColor
        {
            set => SetValue(FalseColorProperty, value);
            get => (Color)GetValue(FalseColorProperty);
        }
        public Color DefaultColor
        {
            set => SetValue(DefaultColorProperty, value);
            get => (Color)GetValue(DefaultColorProperty);
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null is handled before the unboxing cast below, which would otherwise throw.
            if (value == null) return DefaultColor;

            return (bool)value ? TrueColor : FalseColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Color color)
            {
                // DefaultColor wins the comparison. With the defaults, FalseColor and DefaultColor
                // are both Gray, so Gray converts back to null rather than false. A color equal to
                // neither DefaultColor nor TrueColor gives false.
                return color == DefaultColor ? (bool?)null : color == TrueColor;
            }

            // Any value that is not a Color, including null, converts back to null.
            return null;
        }
    }
}
