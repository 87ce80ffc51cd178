/*
 * Holds icon glyph strings, the font family names needed to draw them, and a content-type to icon
 * lookup. Each glyph is one character from Unicode's private use range, so it only shows as an
 * icon when the view uses the matching SolidFont, RegularFont or CustomFont.
 * Device.RuntimePlatform is read once, when the class initializes, to choose the font names and a
 * few glyphs per platform. ContentTypeToIconMapper resolves MIME-like keys through _iconMappings
 * and falls back to the unknown entry.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Magister.UI.Extension
{
    public static class Icons
    {
        /// <summary>
        /// On iOS fonts are named by family alone. Other platforms use the asset file name, a #,
        /// and then the family.
        /// </summary>
        public static readonly string SolidFont = Device.RuntimePlatform == "iOS" ? "FontAwesome5Pro-Solid" : "fa-solid-900.ttf#FontAwesome5Pro-Solid";

        public static readonly string RegularFont = Device.RuntimePlatform == "iOS" ? "FontAwesome5Pro-Regular" : "fa-regular-400.ttf#FontAwesome5Pro-Regular";

        public static readonly string CustomFont = Device.RuntimePlatform == "iOS" ? "ico" : "ico.ttf#ico";

        public static readonly string NoData = "\ue887";

        public static readonly string Priority = "\ue801";

        public static readonly string Warning = "\ue810";

        public static readonly string Profiel = "\ue813";

        public static readonly string Close = "\ue819";

        public static readonly string ArrowDown = "\ue86a";

        public static readonly string ArrowUp = "\ue869";

        // Nieuwe style arrows
        public static readonly string Previous = "\uf053";

        public static readonly string Add = "\ue865";

        public static readonly string Edit = "\ue82d";

        public static readonly string Remove = "\ue830";

        // Nieuwe style arrows
        public static readonly string Next = "\uf054";

        public static readonly string Down = "\ue825";

        // Paperclip is a 'marker' that the directory is a bijlage map.
        public static readonly string Paperclip = "\uf0c6";

        /// <summary>
        /// Also used by ContentTypeToIconConverter for directories and as the bijlage/map mapping.
        /// </summary>
        public static readonly string MapClosed = "\ue837";

        public static readonly string MapOpen = "\ue838";

        public static readonly string AddressBook = "\ue826";

        public static readonly string Check = "\ue84a";

        public static readonly string Arrow = "\ue891";

        // https://materializeicons.netlify.com/32.html
        public static readonly string Camera = "\uf03d";

        // https://materializeicons.netlify.com/681.html
        public static readonly string Cancel = "\uf057";

        public static readonly string Change = "\ue82f";

        public static readonly string Download = "\uf0ed";

        /// <summary>
        /// Escapes are case-insensitive, so the mixed-case hex here names the same kind of
        /// character as the lowercase entries.
        /// </summary>
        public static readonly string Pause = "\ue85C";

        public static readonly string Resume = "\ue85B";

        public static readonly string File = "\ue80b";

        public static readonly string Image = "\ue883";

        public static readonly string Url = "\ue83F";

        public static readonly string Word = "\ue882";

        public static readonly string Pdf = "\ue881";

        public static readonly string Text = "\ue877";

        public static readonly string Zip = "\ue884";

        public static readonly string Audio = "\ue846";

        public static readonly string Movie = "\ue847";

        // used For radiobutton in menu
        public static readonly string Selected = "\ue81b";

        public static readonly string NotSelected = "\uf1DB";

        public static readonly string Opdracht = "\uf303";

        // Deprecated, was just the wrong opdracht icon.
        public static readonly string Huiswerk = "\uf303";

        public static readonly string IndicatorDown = "\ue88A";

        public static readonly string IndicatorUp = "\ue88B";

        public static readonly string Studiewijzer = "\uf277";

        public static readonly string Cloud = "\ue86c";

        /// <summary>
        /// NietGevalideerd and NietIngelogd share this code point, and Vervallen shares Change's.
        /// Each is its own field, so changing one leaves its twin alone.
        /// </summary>
        public static readonly string NietGevalideerd = "\ue867";

        public static readonly string Vervallen = "\ue82f";

        public static readonly string NietIngelogd = "\ue867";

        /// <summary>
        /// Chosen per platform when the class initializes. On iOS these reuse the Selected and
        /// NotSelected code points.
        /// </summary>
        public static readonly string Checked = Device.RuntimePlatform == "iOS" ? "\ue81b" : "\uF14A";
        public static readonly string UnChecked = Device.RuntimePlatform == "iOS" ? "\uf1DB" : "\uF096";

        public static readonly string ChangeAccount = "\uf0EC";

        public static readonly string Annuleren = "\ue84b";

        public static readonly string Bulb = "\ue81f";

        public static readonly string CheckboxChecked = "\ue88d";

        public static readonly string CheckboxUnChecked = "\ue88E";

        /// <summary>
        /// Shares its code point with Dot below.
        /// </summary>
        public static readonly string CheckboxDisabled = "\uf111";

        // https://cdn.materialdesignicons.com/5.0.45/#dots-horizontal
        public static readonly string MoreOptions = Device.RuntimePlatform == "iOS" ? "\ue848" : "\uF142";

        // https://fontawesome.com/icons/times-circle?style=solid
        public static readonly string SolidTimesCircle = "\ue89a";

        // https://fontawesome.com/icons/check-circle?style=solid
        public static readonly string SolidCheckCircle = "\ue89b";

        // https://fontawesome.com/icons/times-circle?style=light
        public static readonly string LightTimesCircle = "\ue89c";

        // https://fontawesome.com/icons/check-circle?style=light
        public static readonly string LightCheckCircle = "\ue89d";

        public static readonly string Dot = "\uf111";

        /// <summary>
        /// The comment sits inside the declaration, but this is still a plain static readonly field
        /// like the others.
        /// </summary>
        public static readonly string

            // https://fontawesome.com/icons/user?style=solid
            Personal = "\uf502";

        public static readonly string

            // https://fontawesome.com/icons/chalkboard-teacher?style=solid
            Planning = "\uf4ff";

        public static readonly string

            // https://fontawesome.com/icons/calendar-day?style=solid
            CalendarDay = "\uf783";

        /// <summary>
        /// The lookup is exact and case-sensitive because the dictionary uses the default string
        /// comparer. A key that differs only in letter case, and a null key, both get the unknown
        /// icon. The fallback indexer depends on the "unknown" entry staying in the dictionary.
        /// </summary>
        public static string ContentTypeToIconMapper(string contentType)
        {
            if (contentType != null && _iconMappings.TryGetValue(contentType, out var icon))
            {
                return icon;
            }

            return _iconMappings["unknown"];
        }

        /// <summary>
        /// Declared after the glyph fields, so Opdracht, Url, Zip and the others already hold their
        /// values when this initializer reads them. The field is public and mutable, so mappings
        /// added at runtime affect every caller of ContentTypeToIconMapper.
        /// </summary>
        public static IDictionary<string, string> _iconMappings = new Dictionary<string, string>()
        {
            { "pelmefen/opdracht", Opdracht },

            { "pelmefen/url", Url },

            // ZIP
            { "application/x-7z-compressed", Zip },
            { "application/octet-stream", Zip },
            { "application/x-zip-compressed", Zip },

            // Image
            { "image/jpeg", Image },
            { "image/png", Image },

            // Word
            { "application/msword", Word },
            { "application/vnd.openxmlformats-officedocument.wordprocessingml.document", Word },

            // Excel
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", File },
            { "application/vnd.openxmlformats-officedocument.spreadsheetml.template", File },

            // PDF
            { "application/pdf", Pdf },

            // Tekst
            { "text/plain", Text },

            // General have fixed icon
            { "unknown", File },

            // Audio
            { "audio/x-ms-wma", Audio },
            { "audio/mpeg", Audio },

            // Video
            { "video/x-ms-wmv", Movie },
            { "video/avi", Movie },
            { "video/mp4", Movie },
            { "video/quicktime", Movie },
            { "audio/wav", Audio },
            { "video/3gpp", Movie },

            // BijlageMap
            { "bijlage/map", MapClosed }
        };
    }
}
