/*
 * Maps a DisplayState to a row background: Highlighted and Deleted each get their own theme color,
 * and any other state is transparent.
 */
using System;
using System.Globalization;
using Magister.Api.Enum;
using Magister.UI.Extension;
using Magister.UI.Themes;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class DisplayStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed DisplayState, because this cast throws on null or on any
            // other type.
            var displayState = (DisplayState) value;

            if (displayState == DisplayState.Highlighted)
                return Styles.GetThemeColorFromString("ItemHighlightedBackgroundColor");

            if (displayState == DisplayState.Deleted)
                return Styles.GetThemeColorFromString("ItemDeletedBackgroundColor");

            return Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
