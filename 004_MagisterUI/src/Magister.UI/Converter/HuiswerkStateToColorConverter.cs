/*
 * Colors a badge for a HuiswerkState, and the parameter ("border", "text" or "background", in any
 * case) picks the part being colored. Convert checks the value and hands it to one of three
 * private helpers. Each helper maps Afgerond, Normal and Toets to theme keys that follow one
 * naming pattern. A null or non-HuiswerkState value, a missing or unknown parameter, and any state
 * outside those three all give a transparent color. None of these cases throws.
 */
using System;
using System.Globalization;
using Magister.Api.Model;
using Magister.UI.Extension;
using Magister.UI.Themes;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class HuiswerkStateToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type test comes before the cast, so bad input returns early instead of making
            // the unboxing throw.
            if (value == null || !(value is HuiswerkState))
                return Color.Transparent;

            var state = (HuiswerkState) value;

            // The null-conditional call turns a missing parameter into null, which falls to the
            // default case instead of throwing.
            switch (((string) parameter)?.ToLower())
            {
                case "border":
                    return ColorForBorder(state);
                case "text":
                    return ColorForText(state);
                case "background":
                    return ColorForBackground(state);
                default:
                    return Color.Transparent;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Keys are built as state prefix + "TypeLabel" + part. For example, Toets text reads
        /// ToetsTypeLabelTextColor, and Normal uses the Huiswerk prefix instead of its own name.
        /// </summary>
        private Color ColorForText(HuiswerkState state)
        {
            switch (state)
            {
                case HuiswerkState.Afgerond:
                    return Styles.GetThemeColorFromString("AfgerondTypeLabelTextColor");
                case HuiswerkState.Normal:
                    return Styles.GetThemeColorFromString("HuiswerkTypeLabelTextColor");
                case HuiswerkState.Toets:
                    return Styles.GetThemeColorFromString("ToetsTypeLabelTextColor");
                default:
                    return Colors.Transparent;
            }
        }

        /// <summary>
        /// Same state-to-prefix mapping as the text colors, with the Border suffix.
        /// </summary>
        private Color ColorForBorder(HuiswerkState state)
        {
            switch (state)
            {
                case HuiswerkState.Afgerond:
                    return Styles.GetThemeColorFromString("AfgerondTypeLabelBorderColor");
                case HuiswerkState.Normal:
                    return Styles.GetThemeColorFromString("HuiswerkTypeLabelBorderColor");
                case HuiswerkState.Toets:
                    return Styles.GetThemeColorFromString("ToetsTypeLabelBorderColor");
                default:
                    return Colors.Transparent;
            }
        }

        /// <summary>
        /// Same mapping again, with the Background suffix.
        /// </summary>
        private Color ColorForBackground(HuiswerkState state)
        {
            switch (state)
            {
                case HuiswerkState.Afgerond:
                    return Styles.GetThemeColorFromString("AfgerondTypeLabelBackgroundColor");
                case HuiswerkState.Normal:
                    return Styles.GetThemeColorFromString("HuiswerkTypeLabelBackgroundColor");
                case HuiswerkState.Toets:
                    return Styles.GetThemeColorFromString("ToetsTypeLabelBackgroundColor");
                default:
                    return Colors.Transparent;
            }
        }
    }
}
