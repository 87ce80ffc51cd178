/*
 * Tests whether a bound int is positive and returns the result in the form the binding target
 * needs: a bool, or a SeparatorVisibility of Default or None.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class IsGreaterThanZeroConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int intValue)
            {
                var result = intValue > 0;

                if (targetType == typeof(bool))
                {
                    return result;
                }

                // Any other target type, or a value that is not an int, falls through to null, so
                // a positive int bound to a string property gets null.
                if (targetType == typeof(SeparatorVisibility))
                {
                    return result ? SeparatorVisibility.Default : SeparatorVisibility.None;
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
