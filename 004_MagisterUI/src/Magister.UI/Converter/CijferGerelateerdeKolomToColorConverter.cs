/*
 * Colors the text of a CijferGerelateerdeKolom using theme colors looked up by key through the
 * statically imported Styles. GradeNotValidTextColor is used when TeltMee is false, GradeTextColor
 * otherwise. Values of any other type get Colors.Transparent.
 */
using Magister.Api.Model;
using Magister.UI.Extension;
using System;
using System.Globalization;
using Xamarin.Forms;
using static Magister.UI.Themes.Styles;

namespace Magister.UI.Converter
{
    public class CijferGerelateerdeKolomToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CijferGerelateerdeKolom cijfer)
            {
                return getColor(cijfer);
            }

            return Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// TeltMee is the only flag checked here. The Cijfer converters also test exemption and
        /// make-up flags.
        /// </summary>
        private Color getColor(CijferGerelateerdeKolom cijfer)
        {
            if (!cijfer.TeltMee)
            {
                return GetThemeColorFromString("GradeNotValidTextColor");
            }

            return GetThemeColorFromString("GradeTextColor");
        }
    }
}
