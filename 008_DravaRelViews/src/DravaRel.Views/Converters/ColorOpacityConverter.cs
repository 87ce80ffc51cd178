/*
 * Multiplies the alpha of a bound Color by Opacity and passes any non-color value through
 * unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class ColorOpacityConverter : IValueConverter
    {
        /// <summary>
        /// The default of 1 leaves colors unchanged.
        /// </summary>
        public double Opacity { get; set; } = 1d;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Color color ? color.MultiplyAlpha(Opacity) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
