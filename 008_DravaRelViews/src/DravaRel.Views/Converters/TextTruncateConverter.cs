/*
 * Shortens a bound string to at most NrOfChars characters and ends it with TrunctionText when that
 * is set. Convert passes through null and empty input and asks NeedsTruncation whether to cut.
 * Truncate then takes the first NrOfChars characters and swaps their tail for the suffix, so a cut
 * result is always exactly NrOfChars long.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class TextTruncateConverter : BindableObject, IValueConverter
    {
        /// <summary>
        /// The property is registered under the name NrOfChars with int as its declaring type, and
        /// it defaults to 0, which disables truncation.
        /// </summary>
        public static readonly BindableProperty NrOfCharsProperty = BindableProperty.Create(nameof(NrOfChars), typeof(int), typeof(int));
        public static readonly BindableProperty TruncationTextProperty = BindableProperty.Create(nameof(TrunctionText), typeof(string), typeof(string));

        public int NrOfChars
        {
            get { return (int)GetValue(NrOfCharsProperty); }
            set { SetValue(NrOfCharsProperty, value); }
        }

        public string TrunctionText
        {
            get { return (string)GetValue(TruncationTextProperty); }
            set { SetValue(TruncationTextProperty, value); }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null and empty strings are returned as they are; a non-string value makes the cast
            // throw.
            if (string.IsNullOrEmpty((string)value))
            {
                return value;
            }
            else
            {
                string truncationText = TrunctionText ?? string.Empty;

                string lines = (string)value ?? string.Empty;

                if (NeedsTruncation(lines, NrOfChars))
                {
                    return Truncate(lines, NrOfChars, truncationText);
                }
                else
                    return lines;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();

        private static bool NeedsTruncation(string value, int charLimit)
        {
            // Zero disables truncation, and only strings longer than the limit are cut, so a limit
            // of 10 leaves a 10-character string alone.
            return charLimit != 0 && charLimit < value?.Length;
        }

        private static string Truncate(string value, int charLimit, string lineTruncation = "")
        {
            // For example, a 20-character value with a limit of 10 and the suffix "..." gives its
            // first 7 characters plus "...", 10 in all.
            string truncated = value.Substring(0, charLimit);

            // A suffix longer than the limit cannot fit and raises ArgumentException, while a
            // suffix exactly as long as the limit replaces the whole cut text.
            if (lineTruncation?.Length > truncated.Length)
            {
                throw new ArgumentException("value length is less than line truncation");
            }

            if (!string.IsNullOrEmpty(lineTruncation))
            {
                string start = truncated.Substring(0, charLimit - lineTruncation.Length);

                truncated = start + lineTruncation;
            }

            return truncated;
        }
    }
}
