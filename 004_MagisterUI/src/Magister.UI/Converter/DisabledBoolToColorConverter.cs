/*
 * Chooses the default or the disabled label text color from the theme. A true value always gives
 * the default color, while false gives it only when the parameter is a checked CheckBox.
 */
using System;
using System.Globalization;
using Magister.UI.Controls;
using Magister.UI.Themes;
using Xamarin.Forms;
using CheckBox = Magister.UI.Controls.CheckBox;

namespace Magister.UI.Converter
{
    public class DisabledBoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var isCheckBoxEnabled = true;

            if (!(bool) value)
                isCheckBoxEnabled = parameter is CheckBox item && item.IsChecked;

            return isCheckBoxEnabled
                ? Styles.GetThemeColorFromString("DefaultLabelTextColor")
                : Styles.GetThemeColorFromString("DisabledLabelTextColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
