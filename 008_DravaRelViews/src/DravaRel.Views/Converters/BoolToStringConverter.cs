/*
 * Chooses between two strings set from markup. Only boolean true picks TrueString, and null or any
 * other value picks FalseString.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class BoolToStringConverter : IValueConverter
    {
        public string TrueString { get; set; }

        public string FalseString { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? TrueString : FalseString;

        /// <summary>
        /// Converting back is an exact, case-sensitive string comparison against TrueString. Null
        /// or any other text gives false.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => value is string s && s == TrueString;
    }
}
