/*
 * Shared palette of named Xamarin.Forms colors that the converters and views use, each built from
 * a hex string when the class is first used. It groups primary, danger, success and warning
 * shades, a grey scale, light and dark badge colors, and an indexed Studiewijzer palette. Several
 * fields alias earlier ones such as White, PrimaryAccent and PrimaryDarkest, so changing one of
 * those also recolors every alias.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Magister.UI.Extension
{
    public static class Colors
    {
        /// <summary>
        /// The six-digit form is read as fully opaque RGB.
        /// </summary>
        public static readonly Color PrimaryLighter = Color.FromHex("#b2e3f9");

        public static readonly Color PrimaryDefault = Color.FromHex("#1f97f9");

        public static readonly Color PrimaryDarker = Color.FromHex("#016695");

        public static readonly Color PrimaryDarkest = Color.FromHex("#022a4b");

        public static readonly Color PrimaryAccent = Color.FromHex("#056dc2");

        public static readonly Color DangerLighter = Color.FromHex("#ffc8bc");

        public static readonly Color DangerDefault = Color.FromHex("#db2828");

        public static readonly Color DangerDarker = Color.FromHex("#831717");

        public static readonly Color DangerAccent = Color.FromHex("#a61c1c");

        public static readonly Color SuccessLighter = Color.FromHex("#c9e4c6");

        public static readonly Color SuccessDefault = Color.FromHex("#13c4a3");

        public static readonly Color SuccessDarker = Color.FromHex("#21ba45");

        public static readonly Color SuccessAccent = Color.FromHex("#a8d2a3");

        public static readonly Color WarningLighter = Color.FromHex("#faf2e0");

        public static readonly Color WarningDefault = Color.FromHex("#da8900");

        public static readonly Color WarningDarker = Color.FromHex("#c45600");

        public static readonly Color WarningAccent = Color.FromHex("#e1a328");

        public static readonly Color Grey900 = Color.FromHex("#151519");

        public static readonly Color Grey800 = Color.FromHex("#011423");

        public static readonly Color Grey700 = Color.FromHex("#505051");

        public static readonly Color Grey600 = Color.FromHex("#6e6e71");

        public static readonly Color Grey500 = Color.FromHex("#8e8e93");

        public static readonly Color Grey400 = Color.FromHex("#acacaf");

        public static readonly Color Grey300 = Color.FromHex("#cccccc");

        public static readonly Color Grey200 = Color.FromHex("#d8d8d8");

        public static readonly Color Grey100 = Color.FromHex("#e5e5e5");

        public static readonly Color Grey50 = Color.FromHex("#f0f0f0");

        public static readonly Color Black = Color.FromHex("#000000");

        public static readonly Color White = Color.FromHex("#ffffff");

        /// <summary>
        /// Aliases the built-in transparent color so converters can return it from this palette.
        /// </summary>
        public static readonly Color Transparent = Color.Transparent;

        /// <summary>
        /// Color.FromHex reads eight digits as alpha first. This is black with CC alpha, so it is
        /// partly see-through.
        /// </summary>
        public static readonly Color Transparent20 = Color.FromHex("#CC000000");

        public static readonly Color OrangeDot = Color.FromHex("#ff8205");

        // light background colors
        public static readonly Color HighlightColor = Color.FromHex("#f2f9fe");

        // dark background colors
        public static readonly Color HighlightDarkColor = Color.FromHex("#04345c");

        /// <summary>
        /// Only the end color lives here; whatever draws the gradient supplies the other end.
        /// </summary>
        public static readonly Color MainMenuGradientEnd = Color.FromHex("#6fbcfa");

        public static readonly Color ExtraLightBlue = Color.FromHex("#e6f3fe");

        // top Badge red color
        public static readonly Color BadgeRedBorderColor = Color.FromHex("#ed1c24");

        /// <summary>
        /// Same hex value as BadgeBackgroundColorDanger below. Both are separate fields, so editing
        /// one leaves the other as is.
        /// </summary>
        public static readonly Color BadgeRedBackgroundColor = Color.FromHex("#fbd2d3");

        // top Badge green color
        public static readonly Color BadgeGreenBorderColor = Color.FromHex("#13c4a3");

        // default badge
        public static readonly Color BadgeBackgroundColorDefault = White;

        /// <summary>
        /// Primary badge background and border colors all alias PrimaryAccent, so all of them
        /// follow any change to it.
        /// </summary>
        public static readonly Color BadgeBackgroundColorPrimary = PrimaryAccent;
        public static readonly Color BadgeBackgroundColorSuccess = Color.FromHex("#d0f3ed");
        public static readonly Color BadgeBackgroundColorWarning = Color.FromHex("#ffe6cd");
        public static readonly Color BadgeBackgroundColorDanger = Color.FromHex("#fbd2d3");
        public static readonly Color BadgeBorderColorDefault = PrimaryAccent;
        public static readonly Color BadgeBorderColorPrimary = PrimaryAccent;
        /// <summary>
        /// Same hex values as BadgeGreenBorderColor, OrangeDot and BadgeRedBorderColor, written out
        /// again rather than aliased.
        /// </summary>
        public static readonly Color BadgeBorderColorSuccess = Color.FromHex("#13c4a3");
        public static readonly Color BadgeBorderColorWarning = Color.FromHex("#ff8205");
        public static readonly Color BadgeBorderColorDanger = Color.FromHex("#ed1c24");

        // dark badge
        public static readonly Color BadgeBackgroundColorDefaultDark = PrimaryDarkest;

        /// <summary>
        /// The dark primary background and the dark borders alias PrimaryAccent like the light set,
        /// so only the background fills differ between light and dark badges.
        /// </summary>
        public static readonly Color BadgeBackgroundColorPrimaryDark = PrimaryAccent;
        public static readonly Color BadgeBackgroundColorSuccessDark = Color.FromHex("#15363c");
        public static readonly Color BadgeBackgroundColorWarningDark = Color.FromHex("#322a1f");
        public static readonly Color BadgeBackgroundColorDangerDark = Color.FromHex("#2c1722");
        public static readonly Color BadgeBorderColorDefaultDark = PrimaryAccent;
        public static readonly Color BadgeBorderColorPrimaryDark = PrimaryAccent;
        /// <summary>
        /// Dark border colors repeat the light border hex values, so light and dark badges share
        /// borders.
        /// </summary>
        public static readonly Color BadgeBorderColorSuccessDark = Color.FromHex("#13c4a3");
        public static readonly Color BadgeBorderColorWarningDark = Color.FromHex("#ff8205");
        public static readonly Color BadgeBorderColorDangerDark = Color.FromHex("#ed1c24");

        /// <summary>
        /// The keys run from 0 to 16, and each value uses the eight-digit alpha-first form with ff
        /// alpha, so all are opaque. A lookup through the indexer with any other key throws
        /// KeyNotFoundException. Callers must keep the index in range or use TryGetValue.
        /// </summary>
        public static Dictionary<int, Color> Studiewijzer = new Dictionary<int, Color>()
        {
            { 0, Color.FromHex("#ffbdcbef") },
            { 1, Color.FromHex("#ffffdf7b") },
            { 2, Color.FromHex("#ffc6d3a5") },
            { 3, Color.FromHex("#fff7a2a5") },
            { 4, Color.FromHex("#ffcebaef") },
            { 5, Color.FromHex("#ffa5c3bd") },
            { 6, Color.FromHex("#ffffba8c") },
            { 7, Color.FromHex("#ffdeaec6") },
            { 8, Color.FromHex("#ffa5c3de") },
            { 9, Color.FromHex("#ffb5a6bd") },
            { 10, Color.FromHex("#ffefdba5") },
            { 11, Color.FromHex("#fff7fb7b") },
            { 12, Color.FromHex("#ffb5eb9c") },
            { 13, Color.FromHex("#ff5ac3ce") },
            { 14, Color.FromHex("#ffc6868c") },
            { 15, Color.FromHex("#ffa5a2b5") },
            { 16, Color.FromHex("#ffffffff") }
        };
    }
}
