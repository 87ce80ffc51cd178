/*
 * Chooses a lesson status label from the same three-value order: now flag, WijzigingType, hide-now
 * flag. The now label takes precedence over the new, changed and moved labels. A cancelled lesson
 * always shows the cancelled label, and an unchanged lesson shows nothing unless it is now.
 */
using DravaRel.Models.Entities.Agenda;
using DravaRel.ViewModels.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class LessonStatusNowToStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string displayLabel = string.Empty;

            bool isNow = false;
            WijzigingType wijzigingType = WijzigingType.Ongewijzigd;
            bool hideIsNow = false;

            try
            {
                // Read first because isNow depends on it: a true hide flag forces isNow to false,
                // so no case can show the now label.
                hideIsNow = System.Convert.ToBoolean(values[2]);

                isNow = System.Convert.ToBoolean(values[0]) && !hideIsNow;

                wijzigingType = values[1] == null ? WijzigingType.Ongewijzigd : (WijzigingType)values[1];
            }
            catch (Exception)
            {
                // Any failure here, such as a null array, fewer than three values or a bad cast,
                // is swallowed, and whatever was assigned before it stays. If values[1] fails to
                // cast, for example, isNow is already set and the type stays Ongewijzigd, giving
                // the now label or an empty string.
                ;
            }

            switch (wijzigingType)
            {
                case WijzigingType.Nieuw:
                    displayLabel = isNow ? AppResources.NowLabel : AppResources.NewLabel;
                    break;
                case WijzigingType.Gewijzigd:
                    displayLabel = isNow ? AppResources.NowLabel : AppResources.ChangedLabel;
                    break;
                case WijzigingType.Verplaatst:
                    displayLabel = isNow ? AppResources.NowLabel : AppResources.MovedLabel;
                    break;
                case WijzigingType.Vervallen:
                    displayLabel = AppResources.CancelledLabel;
                    break;
                case WijzigingType.Ongewijzigd:
                    displayLabel = isNow ? AppResources.NowLabel : string.Empty;
                    break;
            }

            return displayLabel;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
