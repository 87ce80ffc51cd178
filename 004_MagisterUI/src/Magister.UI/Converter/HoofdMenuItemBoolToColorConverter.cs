/*
 * Colours a main menu item with the theme's MainMenuSelectionColor when the bound value is true.
 * False, null or any value that is not a bool gives Transparent.
 */
using System;
using System.Globalization;
using Magister.UI.Themes;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class HoofdMenuItemBoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Styles.GetThemeColorFromString("MainMenuSelectionColor") : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
