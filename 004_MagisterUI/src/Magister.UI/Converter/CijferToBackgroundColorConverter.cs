/*
 * Chooses a background theme color for a Cijfer cell by checking its CijferKolom and its own flags
 * in a fixed priority order. Column type is tested before the grade's flags. Each step returns as
 * soon as it matches, so reordering the checks changes which color wins.
 */
using Magister.Api.Model;
using Magister.UI.Extension;
using System;
using System.Globalization;
using Xamarin.Forms;
using static Magister.UI.Themes.Styles;

namespace Magister.UI.Converter
{
    public class CijferToBackgroundColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Cijfer cijfer)
            {
                return getColor(cijfer);
            }

            return Colors.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private Color getColor(Cijfer cijfer)
        {
            // Checked first. A gemiddelde column is blue even when the grade does not count or is
            // exempt.
            if (cijfer.CijferKolom != null && cijfer.CijferKolom.IsGemiddeldeKolom)
            {
                return GetThemeColorFromString("GradeBlueBackgroundColor");
            }

            // Docent or herkansing columns are blue only when they have underlying columns.
            // Otherwise they fall through to the flag checks below.
            if (cijfer.CijferKolom != null && (cijfer.CijferKolom.IsDocentKolom || cijfer.CijferKolom.IsHerkansingKolom))
            {
                if (cijfer.CijferKolom.HeeftOnderliggendeKolommen)
                {
                    return GetThemeColorFromString("GradeBlueBackgroundColor");
                }
            }

            // Any one of these flags gives the no-grade background. For example, Inhalen true
            // alone is enough.
            if (!cijfer.TeltMee || cijfer.Vrijstelling || cijfer.VakVrijstelling || cijfer.Inhalen)
            {
                return GetThemeColorFromString("NoGradeBackgroundColor");
            }

            // Fallback for a counting grade with no special column, which blends into the page
            // background.
            return GetThemeColorFromString("ContentPageBackgroundColor");
        }
    }
}
