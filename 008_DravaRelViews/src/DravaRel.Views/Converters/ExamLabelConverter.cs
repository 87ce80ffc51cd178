/*
 * Maps a bound Afspraak to an exam label text: the practice and prelim subtypes get their own
 * resources, and every other subtype of an exam gets the general exam label.
 */
using DravaRel.Models.Entities.Agenda;
using DravaRel.ViewModels.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class ExamLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that is not an Afspraak, or an Afspraak whose IsExamen is false, yields an
            // empty string, whatever its Subtype.
            if (value is Afspraak afspraak && afspraak.IsExamen)
            {
                switch (afspraak.Subtype)
                {
                    case AfspraakSubtype.OefenExamen:
                        return AppResources.PracticeExamLabel;
                    case AfspraakSubtype.ProefOfVoorexamen:
                        return AppResources.PrelimLabel;
                    default:
                        return AppResources.ExamLabel;
                }
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
