/*
 * Formats a retake label: a boxed int is passed as the first format argument to ChanceLabel, while
 * null or any other type, a long included, yields the plain CanRetakeLabel text.
 */
using DravaRel.ViewModels.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class HerkansingLabelConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is int chanceValue)
            {
                return string.Format(AppResources.ChanceLabel, chanceValue);
            }

            return AppResources.CanRetakeLabel;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
