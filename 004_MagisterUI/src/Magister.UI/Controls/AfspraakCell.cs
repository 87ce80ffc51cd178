/*
 * A ViewCell that carries one row's data (Onderwerp, Tijd, lesuur range, HWType, attachment and
 * state flags) and its colours as bindable properties, so an item template can bind to them.
 * Construction runs in a fixed order: it sets the row height, links seven colour properties to
 * dynamic theme resources and sets a transparent default background. It then assigns fixed theme
 * colours to the lesuur label and fills ten badge colours from Styles.GetThemeColorFromString. Two
 * derived flags compare the lesuur strings each time they are read.
 */
using Xamarin.Forms;

using Magister.UI.Extension;
using Magister.UI.Themes;

namespace Magister.UI.Controls
{
    /// <summary>
    /// Every bindable property below is created with BindingMode.OneWay, so values flow from a
    /// bound source into the cell and are not written back to it.
    /// </summary>
    public class AfspraakCell : ViewCell
    {
        /// <summary>
        /// Until a binding supplies a value, the cell reports ObjectState.default_.
        /// </summary>
        public static readonly BindableProperty ObjectStateProperty =
            BindableProperty.Create(nameof(ObjectState), typeof(Api.Enum.ObjectState), typeof(AfspraakCell),
                Api.Enum.ObjectState.default_, BindingMode.OneWay);

        public static readonly BindableProperty OnderwerpProperty =
            BindableProperty.Create(nameof(Onderwerp), typeof(string), typeof(AfspraakCell), "", BindingMode.OneWay);

        public static readonly BindableProperty TijdProperty =
            BindableProperty.Create(nameof(Tijd), typeof(string), typeof(AfspraakCell), "", BindingMode.OneWay);

        public static readonly BindableProperty LesuurProperty =
            BindableProperty.Create(nameof(Lesuur), typeof(string), typeof(AfspraakCell), "", BindingMode.OneWay);

        /// <summary>
        /// The empty-string default matters for HasLesuurTM: an unbound Lesuur and LesuurTM are
        /// both "" and compare equal.
        /// </summary>
        public static readonly BindableProperty LesuurTMProperty =
            BindableProperty.Create(nameof(LesuurTM), typeof(string), typeof(AfspraakCell), "", BindingMode.OneWay);

        public static readonly BindableProperty HWTypeProperty =
            BindableProperty.Create(nameof(HWType), typeof(string), typeof(AfspraakCell), "", BindingMode.OneWay);

        public static readonly BindableProperty HasBijlageProperty =
            BindableProperty.Create(nameof(HasBijlage), typeof(bool), typeof(AfspraakCell), false, BindingMode.OneWay);

        /// <summary>
        /// DisplayState starts as Normal when nothing is bound.
        /// </summary>
        public static readonly BindableProperty DisplayStateProperty =
            BindableProperty.Create(nameof(DisplayState), typeof(Api.Enum.DisplayState), typeof(AfspraakCell),
                Api.Enum.DisplayState.Normal, BindingMode.OneWay);

        public static readonly BindableProperty IsVervallenLesProperty =
            BindableProperty.Create(nameof(IsVervallenLes), typeof(bool), typeof(AfspraakCell), false,
                BindingMode.OneWay);

        public static readonly BindableProperty KeuzewerktijdStatusProperty =
            BindableProperty.Create(nameof(KeuzewerktijdStatus), typeof(string), typeof(AfspraakCell), "",
                BindingMode.OneWay);

        /// <summary>
        /// This state type comes from Api.Model rather than Api.Enum like the other state
        /// properties; it starts as HuiswerkState.Default.
        /// </summary>
        public static readonly BindableProperty HuiswerkStateProperty =
            BindableProperty.Create(nameof(HuiswerkState), typeof(Api.Model.HuiswerkState), typeof(AfspraakCell),
                Api.Model.HuiswerkState.Default, BindingMode.OneWay);

        /// <summary>
        /// The default is computed once, when the type's static fields initialise, before any cell
        /// exists; the constructor later assigns a theme colour again for each instance.
        /// </summary>
        public static readonly BindableProperty LesuurBackgroundColorProperty =
            BindableProperty.Create(nameof(LesuurBackgroundColor), typeof(Color), typeof(AfspraakCell),
                Styles.GetThemeColorFromString("LesuurLabelBackgroundColor"), BindingMode.OneWay);

        public static readonly BindableProperty LesuurTextColorProperty =
            BindableProperty.Create(nameof(LesuurTextColor), typeof(Color),
                typeof(AfspraakCell), Colors.White, BindingMode.OneWay);

        /// <summary>
        /// Black is only the value held before the constructor links this property to the
        /// DefaultLabelTextColor resource.
        /// </summary>
        public static readonly BindableProperty MainTextColorProperty =
            BindableProperty.Create(nameof(MainTextColor), typeof(Color),
                typeof(AfspraakCell), Colors.Black, BindingMode.OneWay);

        /// <summary>
        /// Like the next three colours, this default is replaced in the constructor by a dynamic
        /// resource link.
        /// </summary>
        public static readonly BindableProperty DeletedIndicatorColorProperty =
            BindableProperty.Create(nameof(DeletedIndicatorColor), typeof(Color),
                typeof(AfspraakCell), Colors.DangerDefault, BindingMode.OneWay);

        public static readonly BindableProperty ChangedIndicatorColorProperty =
            BindableProperty.Create(nameof(ChangedIndicatorColor), typeof(Color),
                typeof(AfspraakCell), Colors.PrimaryDefault, BindingMode.OneWay);

        public static readonly BindableProperty CellHighlightedBackgroundColorProperty =
            BindableProperty.Create(nameof(CellHighlightedBackgroundColor), typeof(Color),
                typeof(AfspraakCell), Colors.PrimaryLighter, BindingMode.OneWay);

        public static readonly BindableProperty CellDeletedBackgroundColorProperty =
            BindableProperty.Create(nameof(CellDeletedBackgroundColor), typeof(Color),
                typeof(AfspraakCell), Colors.DangerLighter, BindingMode.OneWay);

        /// <summary>
        /// The constructor overwrites this DangerLighter default with Colors.Transparent for each
        /// new cell.
        /// </summary>
        public static readonly BindableProperty CellDefaultBackgroundColorProperty =
            BindableProperty.Create(nameof(CellDefaultBackgroundColor), typeof(Color),
                typeof(AfspraakCell), Colors.DangerLighter, BindingMode.OneWay);

        /// <summary>
        /// The DangerLighter default is replaced in the constructor by a link to the
        /// DefaultIconColor resource.
        /// </summary>
        public static readonly BindableProperty BijlageIconColorProperty =
            BindableProperty.Create(nameof(BijlageIconColor), typeof(Color), typeof(AfspraakCell), Colors.DangerLighter, BindingMode.OneWay);

        public static readonly BindableProperty IsOnlineDeelnameProperty =
            BindableProperty.Create(nameof(IsOnlineDeelname), typeof(bool), typeof(AfspraakCell), false, BindingMode.OneWay);

        /// <summary>
        /// An unbound cell reports AfspraakType.Werk.
        /// </summary>
        public static readonly BindableProperty AfspraakTypeProperty =
            BindableProperty.Create(nameof(AfspraakType), typeof(Api.Enum.AfspraakType),
                typeof(AfspraakCell), Api.Enum.AfspraakType.Werk, BindingMode.OneWay);

        public Api.Enum.ObjectState ObjectState
        {
            // GetValue returns object, so each getter casts back to the type the property was
            // created with.
            get => (Api.Enum.ObjectState)GetValue(ObjectStateProperty);
            set => SetValue(ObjectStateProperty, value);
        }

        public string Onderwerp
        {
            // A binding can still store null here; the default is "", not null.
            get => (string)GetValue(OnderwerpProperty);
            set => SetValue(OnderwerpProperty, value);
        }

        public string Tijd
        {
            get => (string)GetValue(TijdProperty);
            set => SetValue(TijdProperty, value);
        }

        public string Lesuur
        {
            get => (string)GetValue(LesuurProperty);
            set => SetValue(LesuurProperty, value);
        }

        public string LesuurTM
        {
            get => (string)GetValue(LesuurTMProperty);
            set => SetValue(LesuurTMProperty, value);
        }

        public string HWType
        {
            get => (string)GetValue(HWTypeProperty);
            set => SetValue(HWTypeProperty, value);
        }

        public bool HasBijlage
        {
            get => (bool)GetValue(HasBijlageProperty);
            set => SetValue(HasBijlageProperty, value);
        }

        public Api.Enum.DisplayState DisplayState
        {
            get => (Api.Enum.DisplayState)GetValue(DisplayStateProperty);
            set => SetValue(DisplayStateProperty, value);
        }

        public bool IsVervallenLes
        {
            get => (bool)GetValue(IsVervallenLesProperty);
            set => SetValue(IsVervallenLesProperty, value);
        }

        public string KeuzewerktijdStatus
        {
            get => (string)GetValue(KeuzewerktijdStatusProperty);
            set => SetValue(KeuzewerktijdStatusProperty, value);
        }

        /// <summary>
        /// The value is recomputed from the current strings on each read. Example: Lesuur "3" and
        /// LesuurTM "5" give true; "3" and "3", or both unbound "", give false. As a plain property
        /// it raises no change notification of its own.
        /// </summary>
        public bool HasLesuurTM => Lesuur != LesuurTM;

        /// <summary>
        /// False for both null and "", so a cell whose Lesuur was never bound reports no lesuur.
        /// </summary>
        public bool HasLesuur => !string.IsNullOrEmpty(Lesuur);

        public Api.Model.HuiswerkState HuiswerkState
        {
            get => (Api.Model.HuiswerkState)GetValue(HuiswerkStateProperty);
            set => SetValue(HuiswerkStateProperty, value);
        }

        public Color LesuurBackgroundColor
        {
            get => (Color)GetValue(LesuurBackgroundColorProperty);
            set => SetValue(LesuurBackgroundColorProperty, value);
        }

        public Color LesuurTextColor
        {
            get => (Color)GetValue(LesuurTextColorProperty);
            set => SetValue(LesuurTextColorProperty, value);
        }

        public Color MainTextColor
        {
            get => (Color)GetValue(MainTextColorProperty);
            set => SetValue(MainTextColorProperty, value);
        }

        public Color DeletedIndicatorColor
        {
            get => (Color)GetValue(DeletedIndicatorColorProperty);
            set => SetValue(DeletedIndicatorColorProperty, value);
        }

        public Color ChangedIndicatorColor
        {
            get => (Color)GetValue(ChangedIndicatorColorProperty);
            set => SetValue(ChangedIndicatorColorProperty, value);
        }

        public Color CellHighlightedBackgroundColor
        {
            get => (Color)GetValue(CellHighlightedBackgroundColorProperty);
            set => SetValue(CellHighlightedBackgroundColorProperty, value);
        }

        public Color CellDeletedBackgroundColor
        {
            get => (Color)GetValue(CellDeletedBackgroundColorProperty);
            set => SetValue(CellDeletedBackgroundColorProperty, value);
        }

        public Color CellDefaultBackgroundColor
        {
            get => (Color)GetValue(CellDefaultBackgroundColorProperty);
            set => SetValue(CellDefaultBackgroundColorProperty, value);
        }

        public Color BijlageIconColor
        {
            get => (Color)GetValue(BijlageIconColorProperty);
            set => SetValue(BijlageIconColorProperty, value);
        }

        public bool IsOnlineDeelname
        {
            get => (bool)GetValue(IsOnlineDeelnameProperty);
            set => SetValue(IsOnlineDeelnameProperty, value);
        }

        public Api.Enum.AfspraakType AfspraakType
        {
            get => (Api.Enum.AfspraakType)GetValue(AfspraakTypeProperty);
            set => SetValue(AfspraakTypeProperty, value);
        }

        /// <summary>
        /// These badge colours are ordinary auto-properties with no change notification; they hold
        /// whatever the constructor read from the theme until code assigns them again.
        /// </summary>
        public Color BadgeBackgroundColorDefault { get; set; }

        public Color BadgeBackgroundColorPrimary { get; set; }

        public Color BadgeBackgroundColorSuccess { get; set; }

        public Color BadgeBackgroundColorWarning { get; set; }

        public Color BadgeBackgroundColorDanger { get; set; }

        public Color BadgeBorderColorDefault { get; set; }

        public Color BadgeBorderColorPrimary { get; set; }

        public Color BadgeBorderColorSuccess { get; set; }

        public Color BadgeBorderColorWarning { get; set; }

        public Color BadgeBorderColorDanger { get; set; }

        /// <summary>
        /// The cell's Height in the constructor is taken from this constant, 62.
        /// </summary>
        public const int CellHeight = 62;

        public AfspraakCell()
        {
            // Set the height for the cell.
            Height = CellHeight;

            // Set dynamic resources for the bindable colors.
            SetDynamicResource(MainTextColorProperty, "DefaultLabelTextColor");
            // Each SetDynamicResource call ties a property to a resource key, so the cell follows
            // that resource's value instead of the property's static default.
            SetDynamicResource(DeletedIndicatorColorProperty, "ItemDeletedIndicatorColor");
            SetDynamicResource(ChangedIndicatorColorProperty, "ItemChangedIndicatorColor");
            SetDynamicResource(CellHighlightedBackgroundColorProperty, "ItemHighlightedBackgroundColor");
            SetDynamicResource(CellDeletedBackgroundColorProperty, "ItemDeletedBackgroundColor");
            // These two links are set before the explicit assignments further down, which give the
            // same two properties fixed theme colours.
            SetDynamicResource(LesuurBackgroundColorProperty, "InvertedBackgroundColor");
            SetDynamicResource(LesuurTextColorProperty, "InvertedTextColor");
            // With this link the attachment icon colour comes from DefaultIconColor rather than
            // the DangerLighter default.
            SetDynamicResource(BijlageIconColorProperty, "DefaultIconColor");

            // Set the transparent background color.
            SetValue(CellDefaultBackgroundColorProperty, Colors.Transparent);

            // Set default colors for the lesuur.
            LesuurBackgroundColor = Styles.GetThemeColorFromString("LesuurLabelBackgroundColor");
            // Together with the line above, these assignments run after the dynamic links for the
            // same properties, so the lesuur label starts with LesuurLabelBackgroundColor and
            // LesuurLabelTextColor rather than the inverted colours; swapping the order would
            // change which colour a new cell shows.
            LesuurTextColor = Styles.GetThemeColorFromString("LesuurLabelTextColor");

            // Define badge background colors used in the cell.
            BadgeBackgroundColorDefault = Styles.GetThemeColorFromString("BadgeBackgroundColorDefault");
            // Each badge background is read from the theme once, per cell, at construction; later
            // theme changes reach these values only if some code assigns them again.
            BadgeBackgroundColorPrimary = Styles.GetThemeColorFromString("BadgeBackgroundColorPrimary");
            BadgeBackgroundColorSuccess = Styles.GetThemeColorFromString("BadgeBackgroundColorSuccess");
            BadgeBackgroundColorWarning = Styles.GetThemeColorFromString("BadgeBackgroundColorWarning");
            BadgeBackgroundColorDanger = Styles.GetThemeColorFromString("BadgeBackgroundColorDanger");

            // Define badge border colors used in the cell.
            BadgeBorderColorDefault = Styles.GetThemeColorFromString("BadgeBorderColorDefault");
            // Border colours follow the same five names as the backgrounds above (Default,
            // Primary, Success, Warning, Danger), each read once from the theme when the cell is
            // built.
            BadgeBorderColorPrimary = Styles.GetThemeColorFromString("BadgeBorderColorPrimary");
            BadgeBorderColorSuccess = Styles.GetThemeColorFromString("BadgeBorderColorSuccess");
            BadgeBorderColorWarning = Styles.GetThemeColorFromString("BadgeBorderColorWarning");
            BadgeBorderColorDanger = Styles.GetThemeColorFromString("BadgeBorderColorDanger");
        }
    }
}
