/*
 * Formats a byte count as a short size text. It divides by 1024 until the value fits a unit,
 * stopping at GB.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class ByteSizeConverter : IValueConverter
    {
        private static readonly string[] Eenheden = { "B", "KB", "MB", "GB" };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            // Parsing uses the invariant culture, so a numeric string must use a dot as its
            // decimal separator.
            var size = System.Convert.ToDouble(value, CultureInfo.InvariantCulture);
            var eenheid = 0;
            // For example, 1536 becomes 1.5 with unit KB. Sizes of a terabyte or more stay in GB,
            // so 2048 GB prints as "2048 GB".
            while (size >= 1024 && eenheid < Eenheden.Length - 1)
            {
                size /= 1024;
                eenheid++;
            }
            // Bytes show as whole numbers ("500 B"). Other units show at most one decimal, and "#"
            // drops a trailing zero, so 1024 prints as "1 KB".
            return string.Format(culture, eenheid == 0 ? "{0:0} {1}" : "{0:0.#} {1}", size, Eenheden[eenheid]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
