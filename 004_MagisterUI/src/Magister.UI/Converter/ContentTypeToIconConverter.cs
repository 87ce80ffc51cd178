/*
 * Picks an icon glyph for a Bron or a content-type string. Directory Bron values get MapClosed.
 * Other Bron values use their MagisterContentType, and plain strings are used directly, both
 * through Icons.ContentTypeToIconMapper, which falls back to the unknown icon. Null gives an empty
 * string.
 */
using Magister.Api.Model;
using Magister.UI.Extension;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Magister.UI.Converter
{
    public class ContentTypeToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
			{
				// An empty string makes a null source show no glyph at all, instead of the unknown
				// file icon.
				return "";
			}
			var bron = value as Bron;
			if (bron != null)
			{
				if (bron.BronSoort == Api.Enum.BronSoort.Directory)
				{
					return Icons.MapClosed;
				}
				else
				{
					return Icons.ContentTypeToIconMapper(bron.MagisterContentType);
				}
			}
			else
			{
				// A value that is neither a Bron nor a string fails this cast with
				// InvalidCastException.
				return Icons.ContentTypeToIconMapper((string)value);
			}
		}

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
