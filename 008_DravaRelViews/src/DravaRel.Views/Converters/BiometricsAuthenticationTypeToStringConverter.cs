/*
 * Maps a biometric authentication type to one of two strings set from markup. The type is matched
 * through its ToString text.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace DravaRel.Views.Converters
{
    public class BiometricsAuthenticationTypeToStringConverter : IValueConverter
    {
        public string FingerprintString { get; set; }

        public string FaceIdString { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching on ToString works for an enum value or a plain string alike, and the
            // comparison is case-sensitive. "Fingerprint" and "Face" are recognised, and null or
            // any other text yields an empty string.
            switch (value?.ToString())
            {
                case "Fingerprint": return FingerprintString;
                case "Face": return FaceIdString;
                default: return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
