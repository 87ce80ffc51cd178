/*
 * Shows a connectivity banner: a message line whose color and offline icon and label follow the
 * connection state, plus up to three tappable link labels in an action row. Each bindable
 * property's changed callback casts the bindable to this control and pushes the new value straight
 * onto named child elements created from the XAML. The three link-visibility callbacks and the
 * shared enabled callback call SetIsActionBarVisible, which shows the action grid and its
 * separator only while at least one link is visible. Xamarin.Forms raises no propertyChanged
 * callback for default values, so the constructor applies the starting visual state itself once
 * InitializeComponent has created the children.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Magister.UI.Themes;
using Magister.UI.Extension;

namespace Magister.UI.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConnectivityControl
    {
        #region BindableProperties
        /// <summary>
        /// Every property here binds TwoWay by default except ActionHorizontalOptions, which is
        /// OneWay. The callbacks are passed as propertyChanged, so they run after the value is
        /// stored, and reading the CLR property inside them returns the new value.
        /// </summary>
        public static readonly BindableProperty VandaagTextProperty =
            BindableProperty.Create("VandaagText", typeof(string), typeof(ConnectivityControl), propertyChanged: OnVandaagTextPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: string.Empty);

        /// <summary>
        /// Typed as Command rather than ICommand, so a bound source must supply a Command instance.
        /// With the null default, no tap recognizer is attached to vandaagLabel until a command is
        /// first set.
        /// </summary>
        public static readonly BindableProperty VandaagCommandProperty =
           BindableProperty.Create("VandaagCommand", typeof(Command), typeof(ConnectivityControl), propertyChanged: OnVandaagCommandPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay,defaultValue:null);

        public static readonly BindableProperty IsVandaagVisibleProperty =
            BindableProperty.Create("IsVandaagVisible", typeof(bool), typeof(ConnectivityControl), propertyChanged: OnIsVandaagVisiblePropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);

        /// <summary>
        /// IsVandaagEnabled, IsSettingsEnabled and IsSecondaryEnabled all share
        /// OnEnabledPropertyChanging as their callback.
        /// </summary>
        public static readonly BindableProperty IsVandaagEnabledProperty =
            BindableProperty.Create("IsVandaagEnabled", typeof(bool), typeof(ConnectivityControl), propertyChanged: OnEnabledPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);

        public static readonly BindableProperty SettingsTextProperty =
            BindableProperty.Create("SettingsText", typeof(string), typeof(ConnectivityControl), propertyChanged: OnSettingsTextPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: string.Empty);

        public static readonly BindableProperty SettingsCommandProperty =
           BindableProperty.Create("SettingsCommand", typeof(Command), typeof(ConnectivityControl), propertyChanged: OnSettingsCommandPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay,defaultValue:null);

        public static readonly BindableProperty IsSettingsVisibleProperty =
            BindableProperty.Create("IsSettingsVisible", typeof(bool), typeof(ConnectivityControl), propertyChanged: OnIsSettingsVisiblePropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);

        public static readonly BindableProperty IsSettingsEnabledProperty =
            BindableProperty.Create("IsSettingsEnabled", typeof(bool), typeof(ConnectivityControl), propertyChanged: OnEnabledPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);

        public static readonly BindableProperty SecondaryTextProperty =
            BindableProperty.Create("SecondaryText", typeof(string), typeof(ConnectivityControl), propertyChanged: OnSecondaryTextPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: string.Empty);

        public static readonly BindableProperty SecondaryCommandProperty =
           BindableProperty.Create("SecondaryCommand", typeof(Command), typeof(ConnectivityControl), propertyChanged: OnSecondaryCommandPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay,defaultValue:null);

        public static readonly BindableProperty IsSecondaryVisibleProperty =
            BindableProperty.Create("IsSecondaryVisible", typeof(bool), typeof(ConnectivityControl), propertyChanged: OnIsSecondaryVisiblePropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);

        public static readonly BindableProperty IsSecondaryEnabledProperty =
            BindableProperty.Create("IsSecondaryEnabled", typeof(bool), typeof(ConnectivityControl), propertyChanged: OnEnabledPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);

        /// <summary>
        /// The default of false means the control starts in its offline appearance. The constructor
        /// sets that look directly because no callback runs for the default value.
        /// </summary>
        public static readonly BindableProperty IsConnectedProperty =
            BindableProperty.Create("IsConnected", typeof(bool), typeof(ConnectivityControl), propertyChanged: OnConnectedPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: false);

        public static readonly BindableProperty MessageProperty =
            BindableProperty.Create("Message", typeof(string), typeof(ConnectivityControl), propertyChanged: OnMessagePropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.TwoWay, defaultValue: string.Empty);

        /// <summary>
        /// Its callback applies these options only to vandaagLabel.
        /// </summary>
        public static readonly BindableProperty ActionHorizontalOptionsProperty =
            BindableProperty.Create("ActionHorizontalOptions", typeof(LayoutOptions), typeof(ConnectivityControl), propertyChanged: OnActionHorizontalOptionsPropertyChanging, propertyChanging: null, defaultBindingMode: BindingMode.OneWay, defaultValue: LayoutOptions.FillAndExpand);
        #endregion

        #region Properties

        /// <summary>
        /// The CLR wrappers below only forward to GetValue and SetValue. Keep them free of logic,
        /// because XAML bindings set the BindableProperty directly and never pass through these
        /// setters.
        /// </summary>
        public bool IsConnected
        {
            set
            {
                SetValue(IsConnectedProperty, value);
            }
            get
            {
                return (bool)GetValue(IsConnectedProperty);
            }
        }

        public string Message
        {
            set
            {
                SetValue(MessageProperty, value);
            }
            get
            {
                return (string)GetValue(MessageProperty);
            }
        }

        public string VandaagText
        {
            set
            {
                SetValue(VandaagTextProperty, value);
            }
            get
            {
                return (string)GetValue(VandaagTextProperty);
            }
        }

        public Command VandaagCommand
        {
            set
            {
                SetValue(VandaagCommandProperty, value);
                
            }
            get
            {
                return (Command)GetValue(VandaagCommandProperty);
            }
        }

        public bool IsVandaagVisible
        {
            set
            {
                SetValue(IsVandaagVisibleProperty, value);
            }
            get
            {
                return (bool)GetValue(IsVandaagVisibleProperty);
            }
        }

        public bool IsVandaagEnabled
        {
            set
            {
                SetValue(IsVandaagEnabledProperty, value);
            }
            get
            {
                return (bool)GetValue(IsVandaagEnabledProperty);
            }
        }

        public string SettingsText
        {
            set
            {
                SetValue(SettingsTextProperty, value);
            }
            get
            {
                return (string)GetValue(SettingsTextProperty);
            }
        }

        public Command SettingsCommand
        {
            set
            {
                SetValue(SettingsCommandProperty, value);

            }
            get
            {
                return (Command)GetValue(SettingsCommandProperty);
            }
        }

        public bool IsSettingsVisible
        {
            set
            {
                SetValue(IsSettingsVisibleProperty, value);
            }
            get
            {
                return (bool)GetValue(IsSettingsVisibleProperty);
            }
        }

        public bool IsSettingsEnabled
        {
            set
            {
                SetValue(IsSettingsEnabledProperty, value);
            }
            get
            {
                return (bool)GetValue(IsSettingsEnabledProperty);
            }
        }

        public string SecondaryText
        {
            set
            {
                SetValue(SecondaryTextProperty, value);
            }
            get
            {
                return (string)GetValue(SecondaryTextProperty);
            }
        }

        public Command SecondaryCommand
        {
            set
            {
                SetValue(SecondaryCommandProperty, value);

            }
            get
            {
                return (Command)GetValue(SecondaryCommandProperty);
            }
        }

        public bool IsSecondaryVisible
        {
            set
            {
                SetValue(IsSecondaryVisibleProperty, value);
            }
            get
            {
                return (bool)GetValue(IsSecondaryVisibleProperty);
            }
        }

        public bool IsSecondaryEnabled
        {
            set
            {
                SetValue(IsSecondaryEnabledProperty, value);
            }
            get
            {
                return (bool)GetValue(IsSecondaryEnabledProperty);
            }
        }

        public LayoutOptions ActionHorizontalOptions
        {
            set
            {
                SetValue(ActionHorizontalOptionsProperty, value);
            }
            get
            {
                return (LayoutOptions)GetValue(ActionHorizontalOptionsProperty);
            }
        }
        #endregion

        #region OnPropertyChanged
        /// <summary>
        /// While IsConnected is false, iconConnected and labelConnected are shown, and the icon and
        /// labelMessage use NoConnectionLabelTextColor. For example, setting IsConnected to true
        /// hides both elements and recolors the icon and message with
        /// DefaultConnectivityLabelTextColor.
        /// </summary>
        static void OnConnectedPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.iconConnected.IsVisible = !ctrl.IsConnected;
            ctrl.labelConnected.IsVisible = !ctrl.IsConnected;

            if (!ctrl.IsConnected)
            {
                // SetDynamicResource ties the color to a resource key instead of copying the
                // current value, so replacing that resource later, for example on a theme switch,
                // recolors the label. The key is the Styles member's name produced by nameof, so
                // the resource dictionary must use that exact string.
                ctrl.iconConnected.SetDynamicResource(Label.TextColorProperty, nameof(Styles.NoConnectionLabelTextColor));
                ctrl.labelMessage.SetDynamicResource(Label.TextColorProperty, nameof(Styles.NoConnectionLabelTextColor));
            }
            else
            {
                ctrl.iconConnected.SetDynamicResource(Label.TextColorProperty, nameof(Styles.DefaultConnectivityLabelTextColor));
                ctrl.labelMessage.SetDynamicResource(Label.TextColorProperty, nameof(Styles.DefaultConnectivityLabelTextColor));
            }
        }

        /// <summary>
        /// Copies Message onto labelMessage as is; a null message passes through as null text.
        /// </summary>
        static void OnMessagePropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.labelMessage.Text = ctrl.Message;
        }

        /// <summary>
        /// This callback only recomputes the action bar's visibility from the three visibility
        /// flags.
        /// </summary>
        static void OnEnabledPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.SetIsActionBarVisible();
        }

        /// <summary>
        /// The order inside this method is not critical. SetIsActionBarVisible reads the bindable
        /// flags, not vandaagLabel.IsVisible, so it gives the same result either way.
        /// </summary>
        static void OnIsVandaagVisiblePropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.vandaagLabel.IsVisible = ctrl.IsVandaagVisible;
            ctrl.SetIsActionBarVisible();
        }

        static void OnVandaagCommandPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            // The != operator compares object references here, so only a different command
            // instance rebuilds the recognizer.
            if (oldValue != newValue)
            {
                ConnectivityControl ctrl = (ConnectivityControl)bindable;
                // Clearing before adding keeps exactly one tap recognizer on the label. Without
                // the clear, every command change would stack another recognizer, and one tap
                // would run the old commands too. If the new command is null, a recognizer with a
                // null Command is still attached.
                ctrl.vandaagLabel.GestureRecognizers.Clear();
                ctrl.vandaagLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = ctrl.VandaagCommand,
                });
            }
        }

        static void OnSettingsCommandPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            // Uses the same replace-the-recognizer pattern as the Vandaag command, applied to
            // settingsLabel.
            if (oldValue != newValue)
            {
                ConnectivityControl ctrl = (ConnectivityControl)bindable;
                ctrl.settingsLabel.GestureRecognizers.Clear();
                ctrl.settingsLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = ctrl.SettingsCommand,
                });
            }
        }

        static void OnSecondaryCommandPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            // Uses the same replace-the-recognizer pattern, applied to secondaryLabel.
            if (oldValue != newValue)
            {
                ConnectivityControl ctrl = (ConnectivityControl)bindable;
                ctrl.secondaryLabel.GestureRecognizers.Clear();
                ctrl.secondaryLabel.GestureRecognizers.Add(new TapGestureRecognizer()
                {
                    Command = ctrl.SecondaryCommand,
                });
            }
        }

        /// <summary>
        /// The text callbacks copy the value directly onto the label. Until a text is first set, no
        /// callback runs, so the label keeps whatever text the XAML gives it.
        /// </summary>
        static void OnVandaagTextPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.vandaagLabel.Text = ctrl.VandaagText;
        }

        static void OnSettingsTextPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.settingsLabel.Text = ctrl.SettingsText;
        }

        /// <summary>
        /// Shows or hides settingsLabel, then recomputes whether the action grid should be visible.
        /// </summary>
        static void OnIsSettingsVisiblePropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.settingsLabel.IsVisible = ctrl.IsSettingsVisible;
            ctrl.SetIsActionBarVisible();
        }

        static void OnSecondaryTextPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.secondaryLabel.Text = ctrl.SecondaryText;
        }

        /// <summary>
        /// Shows or hides secondaryLabel, then recomputes whether the action grid should be
        /// visible.
        /// </summary>
        static void OnIsSecondaryVisiblePropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.secondaryLabel.IsVisible = ctrl.IsSecondaryVisible;
            ctrl.SetIsActionBarVisible();
        }

        /// <summary>
        /// Only vandaagLabel receives these options; settingsLabel and secondaryLabel keep the
        /// layout they get from the XAML.
        /// </summary>
        static void OnActionHorizontalOptionsPropertyChanging(BindableObject bindable, object oldValue, object newValue)
        {
            ConnectivityControl ctrl = (ConnectivityControl)bindable;
            ctrl.vandaagLabel.HorizontalOptions = ctrl.ActionHorizontalOptions;
        }
        #endregion

        #region Constructor
        public ConnectivityControl()
        {
            // This must run first, because the named children used below stay null until
            // InitializeComponent creates them.
            InitializeComponent();

            // IsConnected still holds its default of false here, so both offline elements start
            // visible, matching the false branch of OnConnectedPropertyChanging.
            this.iconConnected.IsVisible = !this.IsConnected;
            this.labelConnected.IsVisible = !this.IsConnected;

            // Seeds the same offline colors that OnConnectedPropertyChanging applies when
            // IsConnected is false.
            this.iconConnected.SetDynamicResource(Label.TextColorProperty, nameof(Styles.NoConnectionLabelTextColor));
            this.labelMessage.SetDynamicResource(Label.TextColorProperty, nameof(Styles.NoConnectionLabelTextColor));

            // All three link labels take their starting visibility from IsVandaagVisible. With its
            // default of false, all three start hidden until their own visibility properties are
            // set.
            this.vandaagLabel.IsVisible = IsVandaagVisible;
            this.settingsLabel.IsVisible = IsVandaagVisible;
            this.secondaryLabel.IsVisible = IsVandaagVisible;

            // The link color is set only here; none of the callbacks change it later.
            this.secondaryLabel.SetDynamicResource(Label.TextColorProperty, nameof(Styles.DefaultLinkColor));
            this.settingsLabel.SetDynamicResource(Label.TextColorProperty, nameof(Styles.DefaultLinkColor));
            this.vandaagLabel.SetDynamicResource(Label.TextColorProperty, nameof(Styles.DefaultLinkColor));

            // At construction every visibility flag is false, so this call hides gridActions and
            // separatorVandaag.
            SetIsActionBarVisible();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Recomputes the action row from the bindable flags rather than from the labels' own
        /// IsVisible. It is called by the constructor, by the three visibility callbacks and by the
        /// shared enabled callback.
        /// </summary>
        private void SetIsActionBarVisible() 
        {
            // The grid shows when any single flag is true. For example, IsSettingsVisible true
            // with the other two false gives true || false || false, so the grid is visible.
            this.gridActions.IsVisible = (IsVandaagVisible || IsSecondaryVisible || IsSettingsVisible);
            // The separator mirrors the grid, so it never appears without an action row under it.
            this.separatorVandaag.IsVisible = this.gridActions.IsVisible;
        }
        #endregion
    }
}
