/*
 * Shows a checked icon for SelectedState.Selected and an unchecked icon for every other state, so
 * Disabled items also appear unchecked.
 */
using System;
using System.Globalization;
using Magister.UI.Extension;
using Xamarin.Forms;
using Magister.Api.Enum;

namespace Magister.UI.Converter
{
    public class SelectedStateToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unboxing requires a SelectedState, and null throws here.
            var selectedState = (SelectedState)value;

            if (selectedState == SelectedState.Selected)
                return Icons.Checked;
            else return Icons.UnChecked;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
