/*
 * Chooses an icon for a bound message folder by exact, case-sensitive comparison of its Naam with
 * three fixed names, which map to the inbox, paper-plane and trash icons. Any other name, a null
 * Naam, or a value that is not a Map falls through to the generic folder icon.
 */
using DravaRel.Models.Entities.Berichten;
using DravaRel.ViewModels.Extensions;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class MapToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch ((value as Map)?.Naam)
            {
                case "Postvak IN":
                    return Icons.Inbox;
                case "Verzonden items":
                    return Icons.PaperPlane;
                case "Verwijderde items":
                    return Icons.TrashAlt;
                default:
                    return Icons.Folder;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
