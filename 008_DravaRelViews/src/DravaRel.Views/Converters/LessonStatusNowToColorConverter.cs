/*
 * Picks a lesson accent color from a multi-binding of three values in fixed order: the now flag,
 * the WijzigingType and a flag that hides the now state. The hide flag wins outright and gives
 * grey. Otherwise new, changed and moved lessons get the primary color and cancelled ones the
 * danger color. An unchanged lesson is primary only while it is now and transparent otherwise.
 */
using DravaRel.Models.Entities.Agenda;
using DravaRel.ViewModels.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class LessonStatusNowToColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            Color wijzigingColor = Colors.Transparent;

            bool isNow = false;
            bool hideIsNow = false;

            // Convert.ToBoolean treats null as false; a non-null array must hold at least three
            // entries, or the indexing throws.
            isNow = values != null && System.Convert.ToBoolean(values[0]);
            // A null second value counts as Ongewijzigd; a non-null value that is not a
            // WijzigingType makes the cast throw.
            WijzigingType wijzigingType = values?[1] == null ? WijzigingType.Ongewijzigd : (WijzigingType)values[1];
            hideIsNow = values != null && System.Convert.ToBoolean(values[2]);

            if (hideIsNow)
            {
                return Colors.Grey600;
            }

            // An enum value outside the listed cases keeps the transparent default.
            switch (wijzigingType)
            {
                case WijzigingType.Nieuw:
                case WijzigingType.Gewijzigd:
                case WijzigingType.Verplaatst:
                    wijzigingColor = Colors.PrimaryDefault;
                    break;
                case WijzigingType.Vervallen:
                    wijzigingColor = Colors.DangerDefault;
                    break;
                case WijzigingType.Ongewijzigd:
                    wijzigingColor = isNow ? Colors.PrimaryDefault : wijzigingColor;
                    break;
            }

            return wijzigingColor;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
