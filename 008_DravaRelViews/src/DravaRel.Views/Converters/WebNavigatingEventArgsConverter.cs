/*
 * Extracts the Url string from WebNavigatingEventArgs, so a binding receives only the target
 * address instead of the whole event args object.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class WebNavigatingEventArgsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var webNavigatingEventArgs = value as WebNavigatingEventArgs;

            // Unlike the converters that return empty text, this one throws ArgumentException on
            // null or any other type, so a wrongly wired binding fails at once.
            if (webNavigatingEventArgs == null)
            {
                throw new ArgumentException("Expected value to be of type WebNavigatingEventArgs", nameof(value));
            }

            return webNavigatingEventArgs.Url;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
