/*
 * Chooses a row background from an ObjectState. Removed uses the deleted color, New and Changed
 * share the changed color, and any other state stays transparent.
 */
using System;
using System.Globalization;
using Magister.UI.Extension;
using Magister.UI.Themes;
using Xamarin.Forms;
using Magister.Api.Enum;

namespace Magister.UI.Converter
{
    public class ObjectStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ObjectState, because null or another type makes this cast
            // throw.
            var objectState = (ObjectState)value;

            switch (objectState)
            {
                case ObjectState.Removed:
                    return Styles.GetThemeColorFromString("ItemDeletedBackgroundColor");
                // New has no color of its own, so new and edited items look the same.
                case ObjectState.New:
                    return Styles.GetThemeColorFromString("ItemChangedBackgroundColor");
                case ObjectState.Changed:
                    return Styles.GetThemeColorFromString("ItemChangedBackgroundColor");
                default:
                    return Colors.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
