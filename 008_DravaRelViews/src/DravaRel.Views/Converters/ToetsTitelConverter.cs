/*
 * Turns a Toets into display text: its Titel when that is set, otherwise a label built from its
 * Vakken. Any other value, including null, shows as empty text.
 */
using System;
using System.Globalization;
using System.Linq;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.ViewModels.Localization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class ToetsTitelConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var items = value as Toets;
            if(items != null)
                return string.IsNullOrWhiteSpace(items.Titel) ? AppResources.TestLabel + ": " + string.Join(", ", items.Vakken.Select(x => x.Omschrijving)) : items.Titel;
            return string.Empty;
        }

        /// <summary>
        /// Converting back throws, so only one-way bindings work.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
