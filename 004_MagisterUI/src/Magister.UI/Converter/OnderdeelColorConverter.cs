/*
 * Picks a colour from the Colors.Studiewijzer map using the bound value as an integer key, and can
 * scale that colour's alpha by the converter parameter; ConvertBack throws.
 */
using System;
using System.Globalization;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class OnderdeelColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value and a key missing from the map both fall back to entry 16; the value
            // goes through Convert.ToInt32, so a boxed long or a numeric string also works as a
            // key.
            var kleur = value == null ? Colors.Studiewijzer[16] : Colors.Studiewijzer.TryGetValue(System.Convert.ToInt32(value), out var c) ? c : Colors.Studiewijzer[16];
            // The parameter is parsed with the invariant culture, so "0.5" halves the alpha
            // whatever the device locale; with no parameter the colour is returned unchanged.
            return parameter == null ? kleur : kleur.MultiplyAlpha(System.Convert.ToDouble(parameter, CultureInfo.InvariantCulture));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
