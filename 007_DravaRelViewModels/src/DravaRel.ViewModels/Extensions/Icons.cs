/*
 * Holds the font names and glyph strings used to draw icons as text. Each font name is chosen
 * once, when the class initializes, from Device.RuntimePlatform: on iOS it is a bare family name,
 * elsewhere a font file name, then '#', then the family name. Each glyph field is a single
 * character from the Unicode private-use range. It shows as an icon only when the label also uses
 * one of these fonts; the code does not record which font each glyph belongs to.
 */
using Xamarin.Forms;

namespace DravaRel.ViewModels.Extensions
{
    public static class Icons
    {
        // FontName https://fontawesome.com/cheatsheet/pro
        // File Name https://fontawesome.com/cheatsheet/pro -> Zoek op ligament, web-application
        // Gebruik unicode defenities waar mogelijk

        public static readonly string SolidFont = Device.RuntimePlatform == Device.iOS
            ? "FontAwesome5Pro-Solid"
            : "fa-solid-900.ttf#FontAwesome5Pro-Solid";

        /// <summary>
        /// Same platform split as SolidFont above: the non-iOS branch carries the file name before
        /// '#', while the iOS branch holds only the family name, so a renamed font file changes
        /// only the non-iOS string.
        /// </summary>
        public static readonly string RegularFont = Device.RuntimePlatform == Device.iOS
            ? "FontAwesome5Pro-Regular"
            : "fa-regular-400.ttf#FontAwesome5Pro-Regular";

        /// <summary>
        /// CustomFont uses the same scheme, with its file named icons.ttf on non-iOS platforms.
        /// </summary>
        public static readonly string CustomFont = Device.RuntimePlatform == Device.iOS
            ? "icons"
            : "icons.ttf#icons";

        /// <summary>
        /// Each glyph is a one-character string, so it can be assigned directly as a label's text.
        /// </summary>
        public static readonly string Paperclip = "\uF0C6";
        public static readonly string Check = "\uF00C";
        public static readonly string CheckboxChecked = "\uF14A";
        public static readonly string CheckboxUnChecked = "\uF0C8";
        /// <summary>
        /// CheckboxDisabled holds the same character as CheckboxUnChecked, so only color or font
        /// can tell them apart, and editing one field leaves the other unchanged.
        /// </summary>
        public static readonly string CheckboxDisabled = "\uF0C8";
        public static readonly string CheckCircle = "\uF058";
        public static readonly string Circle = "\uF111";
        public static readonly string AngleRight = "\uF105";
        public static readonly string AngleUp = "\uF106";
        public static readonly string AngleDown = "\uF107";
        public static readonly string ArrowUp = "\uF062";
        public static readonly string ArrowDown = "\uF063";
        public static readonly string Plus = "\uF067";
        public static readonly string PlusCircle = "\uF055";
        public static readonly string Backspace = "\uF55A";
        public static readonly string Fingerprint = "\uE80D";
        public static readonly string Comment = "\uF075";
        public static readonly string WifiSlash = "\uF6AC";
        public static readonly string Settings = "\uF013";
        public static readonly string Info = "\uF05A";
        public static readonly string User = "\uF007";
        public static readonly string Bell = "\uF0F3";
        public static readonly string ExclamationCircle = "\uF06A";
        public static readonly string Undo = "\uF2EA";
        public static readonly string Exclamation = "\uF12A";
        /// <summary>
        /// Absent and Times share one character, as do Trash and TrashAlt, and Circle and Dot.
        /// </summary>
        public static readonly string Absent = "\uF00D";
        public static readonly string Clock = "\uF017";
        public static readonly string More = "\uF141";
        public static readonly string QuestionCircle = "\uF059";
        public static readonly string Prive = "\uF023";
        public static readonly string Trash = "\uF2ED";
        /// <summary>
        /// FaceId is the only glyph whose character depends on the platform; like the font names,
        /// it is resolved once at class initialization.
        /// </summary>
        public static readonly string FaceId = Device.RuntimePlatform == Device.iOS ? "\uE810" : "\uE811";
        public static readonly string Inbox = "\uF01C";
        public static readonly string Folder = "\uF07B";
        public static readonly string PaperPlane = "\uF1D8";
        public static readonly string TrashAlt = "\uF2ED";
        public static readonly string Reply = "\uF3E5";
        public static readonly string Magister = "\uE82D";
        public static readonly string Times = "\uF00D";
        public static readonly string UserFriends = "\uF500";
        public static readonly string SignInAlt = "\uF2F6";
        public static readonly string EllipsisV = "\uF142";
        public static readonly string Bars = "\uF0C9";
        public static readonly string EnvelopeOpen = "\uF2B6";
        public static readonly string EnvelopeClosed = "\uF0E0";
        public static readonly string Gift = "\uF06B";
        public static readonly string CloudDownload = "\uF0ED";
        public static readonly string Pause = "\uF04C";
        public static readonly string File = "\uF15B";
        public static readonly string ExternalLink = "\uF08E";
        public static readonly string Camera = "\uF03D";
        public static readonly string Dot = "\uF111";
    }
}
