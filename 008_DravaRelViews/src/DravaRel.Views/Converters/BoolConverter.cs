/*
 * Maps a bool to one of two objects set from markup. Anything other than boolean true, including
 * null, yields False.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class BoolConverter : IValueConverter
    {
        public object True { get; set; }

        public object False { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => value is bool b && b ? True : False;

        /// <summary>
        /// Converting back yields true only when the value equals True by object.Equals.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Equals(value, True);
    }
}
