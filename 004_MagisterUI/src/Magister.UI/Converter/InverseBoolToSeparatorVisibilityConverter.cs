/*
 * Converts between a bool and a list separator setting in both directions: true hides the
 * separators, while false or null keeps the default.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class InverseBoolToSeparatorVisibilityConverter : BindableObject, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return SeparatorVisibility.Default;

            if ((bool) value)
                return SeparatorVisibility.None;

            return SeparatorVisibility.Default;
        }

        /// <summary>
        /// Returns true only for SeparatorVisibility.None. Default, or a value of any other type,
        /// gives false, so a null value converted and then converted back ends as false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is SeparatorVisibility)
            {
                var isSeparatorVisible = (SeparatorVisibility)value;
                return isSeparatorVisible == SeparatorVisibility.None;
            }
            return false;
        }
    }
}
