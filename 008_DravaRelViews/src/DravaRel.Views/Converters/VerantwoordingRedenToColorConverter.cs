/*
 * Maps a Reden to a Color for one of three visual roles, chosen by the binding's
 * ConverterParameter string "Border", "Text" or "Background". Convert checks the value, casts the
 * parameter and hands off to one private helper per role, and each helper switches on Reden.Type.
 * Null, values that are not a Reden and unknown parameter strings all end in Color.Transparent.
 */
using System;
using System.Globalization;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class VerantwoordingRedenToColorConverter : IValueConverter
    {
        public VerantwoordingRedenToColorConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or non-Reden values render transparent instead of throwing.
            if (value == null || !(value is Reden)) return Color.Transparent;

            var reden = (Reden) value;
            // The parameter must be a string or null. A null matches no case and yields
            // Transparent, while a non-string parameter throws InvalidCastException here.
            var type = (string)parameter;
            switch (type)
            {
                case "Border":
                    return ColorForBorder(reden);
                case "Text":
                    return ColorForText(reden);
                case "Background":
                    return ColorForBackground(reden);
            }
            return Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Text is Grey900 for every reason type, whether it is listed or not.
        /// </summary>
        Color ColorForText(Reden reden)
        {
            switch (reden.Type)
            {
               case RedenType.Klantenservice:
               case RedenType.Huiswerk:
               case RedenType.Ziekte:
               case RedenType.Afwezig:
               case RedenType.Bezuinigd:
                   return Colors.Grey900;
                
               default:
                   return Colors.Grey900;
            }
        }

        /// <summary>
        /// The five listed types get a Grey900 border. Any other type, for example Afwachten, gets
        /// a Transparent border, so no outline is visible.
        /// </summary>
        Color ColorForBorder(Reden reden)
        {
            switch (reden.Type)
            {
                case RedenType.Klantenservice:
                case RedenType.Huiswerk:
                case RedenType.Ziekte:
                case RedenType.Afwezig:
                case RedenType.Bezuinigd:
                    return Colors.Grey900;

                default:
                    return Color.Transparent;
            }
        }

        /// <summary>
        /// Uses the same five types as the border rule, so exactly those reasons get both a Grey50
        /// fill and a Grey900 outline, while the rest stay fully transparent.
        /// </summary>
        Color ColorForBackground(Reden reden)
        {
            switch (reden.Type)
            {
                case RedenType.Klantenservice:
                case RedenType.Huiswerk:
                case RedenType.Ziekte:
                case RedenType.Afwezig:
                case RedenType.Bezuinigd:
                    return Colors.Grey50;

                default:
                    return Color.Transparent;
            }
        }

    }
}
