/*
 * Produces text with its first character raised. A given parameter is used as a format string with
 * the value as argument 0; otherwise the value itself or its ToString is used. Empty or whitespace
 * results become an empty string.
 */
using DravaRel.Utils;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class StringFirstLetterUppercaseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = string.Empty;

            if (parameter != null)
            {
                // A parameter that is not a string makes the cast throw.
                text = string.Format((string)parameter, value);
            }
            else
            {
                text = value as string ?? value?.ToString();
            }

            if (string.IsNullOrWhiteSpace(text))
            {
                return string.Empty;
            }

            return text.FirstCharToUpper(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
