/*
 * Shows the code of a bound CijferTekstWaarde, and falls back to the RemoveBeoordeling resource
 * text when the value is null, of another type, or has a null code.
 */
using DravaRel.Models.Entities.Cijfers;
using DravaRel.ViewModels.Localization;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class EmptyCijferTekstCodeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as CijferTekstWaarde)?.Code ?? AppResources.RemoveBeoordeling;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
