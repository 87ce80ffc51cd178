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

            bool isRoosterwijziging = false;
            WijzigingType wijzigingType = WijzigingType.Ongewijzigd;
            bool isNow = false;

            try
            {
                isNow = System.Convert.ToBoolean(values[2]);

                isRoosterwijziging = System.Convert.ToBoolean(values[0]) && !isNow;

                wijzigingType = values[1] == null ? WijzigingType.Ongewijzigd : (WijzigingType)values[1];
            }
            catch (Exception)
            {
                ;
            }

            switch (wijzigingType)
            {
                case WijzigingType.Nieuw:
                    displayLabel = isRoosterwijziging ? AppResources.NowLabel : AppResources.NewLabel;
                    break;
                case WijzigingType.Gewijzigd:
                    displayLabel = isRoosterwijziging ? AppResources.NowLabel : AppResources.ChangedLabel;
                    break;
                case WijzigingType.Verplaatst:
                    displayLabel = isRoosterwijziging ? AppResources.NowLabel : AppResources.MovedLabel;
                    break;
                case WijzigingType.Vervallen:
                    displayLabel = AppResources.CancelledLabel;
                    break;
                case WijzigingType.Ongewijzigd:
                    displayLabel = isRoosterwijziging ? AppResources.NowLabel : string.Empty;
                    break;
            }

            return displayLabel;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
