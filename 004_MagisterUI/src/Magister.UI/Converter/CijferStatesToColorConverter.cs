/*
 * Picks a grade text color from a CijferStates value. GradeNotValidTextColor is used when TeltMee
 * is false or HeeftVrijstelling or MoetInhalen is true, and GradeTextColor otherwise.
 */
using Magister.Core.ViewModels;
using Magister.UI.Extension;
using System;
using System.Globalization;
using Xamarin.Forms;
using static Magister.UI.Themes.Styles;

namespace Magister.UI.Converter
{
    public class CijferStatesToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is CijferStates cijferstate)
            {
                return getColor(cijferstate);
            }

            // Null and values of other types get the normal grade text color, not Transparent as
            // in the Cijfer-based converters.
            return GetThemeColorFromString("GradeTextColor");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private Color getColor(CijferStates cijferstate)
        {
            // A single flag is enough. For example, TeltMee true with MoetInhalen true still gives
            // the not-valid color.
            if (!cijferstate.TeltMee || cijferstate.HeeftVrijstelling || cijferstate.MoetInhalen)
            {
                return GetThemeColorFromString("GradeNotValidTextColor");
            }

            return GetThemeColorFromString("GradeTextColor");
        }
    }
}
