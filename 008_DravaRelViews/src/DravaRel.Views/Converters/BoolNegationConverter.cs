/*
 * Inverts a boolean in both directions for bindings.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class BoolNegationConverter : IValueConverter
    {
        /// <summary>
        /// A non-bool value gives true only when it is null, so a missing value counts as false.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b ? !b : value == null;

        /// <summary>
        /// Anything other than boolean true maps back to true.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => !(value is bool b && b);
    }
}
