/*
 * Picks the display text for a Reden from its Type. Five types show their KorteOmschrijving,
 * Afwachten and Herstelactie show their enum member name, and every other type shows the Code.
 * Null or values that are not a Reden give empty text, and ConvertBack throws.
 */
using System;
using System.Globalization;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class VerantwoordingRedenToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var reden = value as Reden;
            if (reden != null)
            {
                switch (reden.Type)
                {
                    case RedenType.Huiswerk:
                    case RedenType.Afwezig:
                    case RedenType.Ziekte:
                    case RedenType.Klantenservice:
                    case RedenType.Bezuinigd:
                        return reden.KorteOmschrijving;
                    case RedenType.Afwachten:
                        // Enum ToString returns the member name, here "Afwachten", which is a
                        // fixed string and not localized text.
                        return RedenType.Afwachten.ToString();
                    case RedenType.Herstelactie:
                        return RedenType.Herstelactie.ToString();
                    default:
                        // This is the fallback for every type not listed above, and it shows the
                        // raw Code.
                        return reden.Code;
                }
            }
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
