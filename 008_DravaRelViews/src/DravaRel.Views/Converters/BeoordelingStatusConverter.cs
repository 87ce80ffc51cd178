/*
 * Multi-value converter that picks a review status label. If values[0] is true it returns
 * NietBeoordeeldLabel. Otherwise, if values[1] is true, it returns AllesBeoordeeldLabel. Otherwise
 * it formats AantalNietBeoordeeldLabel with values[2] as the count.
 */
using System;
using System.Globalization;
using DravaRel.ViewModels.Localization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class BeoordelingStatusConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // With fewer than three bound values it returns an empty string rather than indexing
            // past the array.
            if (values == null || values.Length < 3) return string.Empty;
            if (values[0] is bool geenBeoordelingen && geenBeoordelingen) return AppResources.NietBeoordeeldLabel;
            if (values[1] is bool isBeoordeeld && isBeoordeeld) return AppResources.AllesBeoordeeldLabel;
            return string.Format(culture, AppResources.AantalNietBeoordeeldLabel, values[2]);
        }

        /// <summary>
        /// One-way only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
