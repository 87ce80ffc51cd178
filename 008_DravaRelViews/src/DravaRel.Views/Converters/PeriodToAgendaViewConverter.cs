/*
 * Renders a Period as agenda text. Each Convert call translates the from, to and on words into
 * fields that the single-day branch and MultipleDayDate then read, so MultipleDayDate needs a
 * preceding Convert to fill them. Periods whose begin and end dates match give one line, and other
 * periods give two lines.
 */
using DravaRel.Utils;
using DravaRel.ViewModels.Services;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class PeriodToAgendaViewConverter : IValueConverter
    {
        /// <summary>
        /// Overwritten on every Convert call, so an instance shared by several bindings keeps the
        /// words of its latest call.
        /// </summary>
        private string to, from, on;

        public static string TimeLayout(DateTime date, CultureInfo culture) => date.ToString("H:mm", culture);

        public static string DateLayout(DateTime date, CultureInfo culture) => date.ToString("dddd d MMMM yyyy", culture);

        /// <summary>
        /// A null, empty or whitespace translation drops out entirely rather than leaving a double
        /// space.
        /// </summary>
        public static string ShowLocalisationText(string text) =>
            string.IsNullOrWhiteSpace(text) ? string.Empty : $"{text} ";

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            TranslationService translationService = new TranslationService();

            to = translationService.Translate(() => ViewModels.Localization.AppResources.toLabel);
            on = translationService.Translate(() => ViewModels.Localization.AppResources.onLabel);
            from = translationService.Translate(() => ViewModels.Localization.AppResources.fromLabel);

            Period period = (Period)value;

            if (period.Begin.Date != period.End.Date)
            {
                return MultipleDayDate(period, culture);
            }

            // The result is the full date, then the from word and the begin time, then the to word
            // and the end time. "H:mm" has no leading zero on hours, so a 9:05 begin shows as
            // "9:05".
            return DateLayout(period.Begin, culture) + " " + ShowLocalisationText(from) + TimeLayout(period.Begin, culture) + " " + ShowLocalisationText(to) + TimeLayout(period.End, culture);
        }

        public string MultipleDayDate(Period period, CultureInfo culture)
        {
            // Each line pairs a time with its own full date, with a newline between them.
            return ShowLocalisationText(from) + TimeLayout(period.Begin, culture) + " " + ShowLocalisationText(on) + DateLayout(period.Begin, culture) + "\n" +
                   ShowLocalisationText(to) + TimeLayout(period.End, culture) + " " + ShowLocalisationText(on) + DateLayout(period.End, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
