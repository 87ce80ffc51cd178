/*
 * Maps a bool binding value to a map icon glyph, MapOpen for true and MapClosed for false.
 */
using Magister.UI.Extension;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class BerichtMapChildrenToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The unboxing cast requires a boxed bool, so a null or non-bool value throws here.
			if ((bool) value)
			{
				return Icons.MapOpen;
			}
			else
			{
				return Icons.MapClosed;
			}
		}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
