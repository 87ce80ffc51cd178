/*
 * Returns the converter parameter colour when the bound value is true, and otherwise the theme
 * colour stored under DefaultLabelTextColor; ConvertBack throws.
 */
using System;
using System.Globalization;
using Magister.UI.Themes;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class TrueToTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter must be an actual Color object, such as one from a resource; a colour
            // name passed as a plain string fails the pattern and gives the default.
            return value is bool b && b && parameter is Color color ? color : Styles.GetThemeColorFromString("DefaultLabelTextColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
