/*
 * Shows the bindable PlaceholderText in place of a null, empty or whitespace-only bound string,
 * and otherwise passes the original value through unchanged.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class StringWithPlaceholderConverter : BindableObject, IValueConverter
    {
        public static readonly BindableProperty PlaceholderTextProperty = BindableProperty.Create("PlaceholderText", typeof(string), typeof(StringWithPlaceholderConverter));

        public string PlaceholderText
        {
            get { return (string)GetValue(PlaceholderTextProperty); }
            set { SetValue(PlaceholderTextProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The cast accepts only a string or null, so other types throw; with PlaceholderText
            // unset, blank input yields null.
            if (string.IsNullOrWhiteSpace((string)value))
            {
                return PlaceholderText;
            }

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
