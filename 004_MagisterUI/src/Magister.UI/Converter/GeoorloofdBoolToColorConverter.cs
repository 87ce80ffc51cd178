/*
 * Turns a bool into a success or danger badge color from the theme, for either the badge border or
 * its background. The parameter is compared case-insensitively: "border" picks the border colors,
 * while "background", null or any other text all fall back to the background colors.
 */
using System;
using System.Globalization;
using Magister.UI.Themes;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class GeoorloofdBoolToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed bool, so null makes this cast throw.
            var isGeoorloofd = (bool) value;

            switch (((string) parameter)?.ToLower())
            {
                case "border":
                    return ColorForBorder(isGeoorloofd);
                case "background":
                    return ColorForBackground(isGeoorloofd);
                default:
                    return ColorForBackground(isGeoorloofd);
            }
        }

        /// <summary>
        /// True gives the success key and false the danger key, and the border helper below uses
        /// the same pairing.
        /// </summary>
        private Color ColorForBackground(bool state)
        {
            return state
                ? Styles.GetThemeColorFromString("BadgeBackgroundColorSuccess")
                : Styles.GetThemeColorFromString("BadgeBackgroundColorDanger");
        }

        private Color ColorForBorder(bool state)
        {
            return state
                ? Styles.GetThemeColorFromString("BadgeBorderColorSuccess")
                : Styles.GetThemeColorFromString("BadgeBorderColorDanger");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
