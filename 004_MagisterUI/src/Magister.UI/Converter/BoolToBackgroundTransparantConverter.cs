/*
 * Maps a bool to a background color, Transparent for true and Grey300 for false, both taken from
 * the shared Colors palette.
 */
using Magister.UI.Extension;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class BoolToBackgroundTransparantConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-bool value throws on this unboxing cast.
			if ((bool) value)
			{
				return Colors.Transparent;
			}
			else
			{
				return Colors.Grey300;
			}
		}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
    }
}
