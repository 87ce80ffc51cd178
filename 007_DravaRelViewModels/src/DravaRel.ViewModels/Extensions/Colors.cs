/*
 * Provides a fixed palette of static Color values, each built once from a hex string when the
 * class is first used. It also provides an extension that turns any Color back into a '#'-prefixed
 * hex string. The fields are grouped into primary, danger, success, warning, grey and link shades.
 * ToHexString can format these or any other Color wherever text is needed.
 */
using Xamarin.Forms;

namespace DravaRel.ViewModels.Extensions
{
    public static class Colors
    {
        /// <summary>
        /// Each channel is scaled from its 0–1 double to 0–255 and truncated rather than rounded,
        /// then written as two uppercase hex digits in alpha, red, green, blue order. For example,
        /// R 1.0, G 0.5, B 0 gives red 255, green 127 (127.5 cut down) and blue 0, so '#FF7F00'.
        /// With includeAlpha and A 1.0 it becomes '#FFFF7F00'.
        /// </summary>
        public static string ToHexString(this Color color, bool includeAlpha = false)
        {
            // When includeAlpha is false the alpha part is empty, so the result has six hex digits
            // instead of eight.
            var alpha = includeAlpha ? $"{(int) (color.A*255):X2}" : string.Empty;
            var red = (int) (color.R*255);
            var blue = (int) (color.B*255);
            var green = (int) (color.G*255);

            return $"#{alpha}{red:X2}{green:X2}{blue:X2}";
        }

        public static readonly Color PrimaryLighter = Color.FromHex("#b2e3f9");
        public static readonly Color Primary500 = Color.FromHex("#02A4EA");
        public static readonly Color PrimaryDefault = Color.FromHex("#0096db");
        public static readonly Color PrimaryDarker = Color.FromHex("#016695");
        public static readonly Color PrimaryAccent = Color.FromHex("#0176ac");

        public static readonly Color DangerLighter = Color.FromHex("#ffc8bc");
        public static readonly Color DangerDefault = Color.FromHex("#de3535");
        public static readonly Color DangerDarker = Color.FromHex("#831717");
        public static readonly Color DangerAccent = Color.FromHex("#a61c1c");

        public static readonly Color SuccessLighter = Color.FromHex("#c9e4c6");
        public static readonly Color SuccessDefault = Color.FromHex("#6db564");
        public static readonly Color SuccessDarker = Color.FromHex("#23591c");
        public static readonly Color SuccessAccent = Color.FromHex("#a8d2a3");

        public static readonly Color WarningLighter = Color.FromHex("#faf2e0");
        public static readonly Color WarningDefault = Color.FromHex("#da8900");
        public static readonly Color WarningDarker = Color.FromHex("#c45600");
        public static readonly Color WarningAccent = Color.FromHex("#e1a328");

        // ReSharper disable once InconsistentNaming
        public static readonly Color OrangeDot = Color.FromHex("#ff8205");

        public static readonly Color Grey900 = Color.FromHex("#151519");
        public static readonly Color Grey800 = Color.FromHex("#333333");
        public static readonly Color Grey700 = Color.FromHex("#505051");
        public static readonly Color Grey600 = Color.FromHex("#6e6e71");
        public static readonly Color Grey500 = Color.FromHex("#8e8e93");
        public static readonly Color Grey400 = Color.FromHex("#acacaf");
        public static readonly Color Grey300 = Color.FromHex("#cccccc");
        public static readonly Color Grey200 = Color.FromHex("#d8d8d8");
        public static readonly Color Grey100 = Color.FromHex("#e5e5e5");
        public static readonly Color Grey50 = Color.FromHex("#f1f1f1");
        public static readonly Color White = Color.FromHex("#ffffff");
        public static readonly Color Transparent = Color.Transparent;
        /// <summary>
        /// Transparent above reuses the library's built-in value instead of parsing a string.
        /// Transparent20 is given as eight hex digits, so its leading byte is read as alpha, the
        /// same layout ToHexString produces with includeAlpha.
        /// </summary>
        public static readonly Color Transparent20 = Color.FromHex("#CC000000");

        public static readonly Color LinkDefault = Color.FromHex("#1f97f9");
    }
}
