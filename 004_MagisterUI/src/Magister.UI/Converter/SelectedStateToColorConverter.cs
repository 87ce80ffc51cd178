/*
 * Picks a label text color from a SelectedState using theme keys. Selected gets the primary color,
 * Disabled gets the disabled color, and every other state gets the default label color.
 */
using System;
using System.Globalization;
using Magister.UI.Extension;
using Magister.UI.Themes;
using Xamarin.Forms;
using Magister.Api.Enum;

namespace Magister.UI.Converter
{
    public class SelectedStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value makes this unboxing cast throw, so the binding must always provide a
            // SelectedState.
            var selectedState = (SelectedState)value;

            if (selectedState == SelectedState.Selected)
               return Styles.GetThemeColorFromString("PrimaryDefault");

            if (selectedState == SelectedState.Disabled)
                return Styles.GetThemeColorFromString("DisabledLabelTextColor");

            return Styles.GetThemeColorFromString("DefaultLabelTextColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
