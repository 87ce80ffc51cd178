/*
 * Defines a reusable menu layout with three context items (absent, too late, present) and exposes
 * their commands, command parameters, texts and state flags as bindable properties so a page can
 * configure it through data binding. Two change handlers react to property changes: one copies a
 * visibility flag onto the three named items, the other recomputes the output flag ShowAbsent from
 * the two state flags whenever any of the three state flags changes. The named items come from the
 * XAML markup, so the constructor must run InitializeComponent before any handler can touch them.
 */
using DravaRel.ViewModels.Extensions;
using System.Windows.Input;
using Xamarin.Forms;

namespace DravaRel.Views.Views.VerantwoordingWidgets
{
    public partial class VerantwoordingContextMenuView : StackLayout
    {
        /// <summary>
        /// The default is true, and the change callback runs only when the value actually changes,
        /// so until true is replaced with false the items keep whatever visibility the markup gives
        /// them.
        /// </summary>
        public static readonly BindableProperty IsVisibleProperty =
            BindableProperty.Create(
                nameof(IsVisible),
                typeof(bool),
                typeof(VerantwoordingContextMenuView),
                true,
                propertyChanged: IsVisiblePropertyChanged);

        /// <summary>
        /// Pushes the new flag onto each of the three items one by one, so they are always shown or
        /// hidden together.
        /// </summary>
        private static void IsVisiblePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = bindable as VerantwoordingContextMenuView;
            // Returns without doing anything if the callback is raised for a different
            // BindableObject type.
            if (control == null) return;

            var isVisible = (bool)newValue;
            // These item fields are generated from the XAML by InitializeComponent.
            control.AbsentContextMenuItem.IsVisible = isVisible;
            control.ToolateContextMenuItem.IsVisible = isVisible;
            control.PresentContextMenuItem.IsVisible = isVisible;
        }

        /// <summary>
        /// Declared with new, so it hides the inherited VisualElement.IsVisible; setting it through
        /// this type writes IsVisibleProperty and toggles only the three items, leaving the
        /// layout's own inherited visibility unchanged.
        /// </summary>
        public new bool IsVisible
        {
            get { return (bool)GetValue(IsVisibleProperty); }
            set { SetValue(IsVisibleProperty, value); }
        }

        /// <summary>
        /// No default value is given, so the command stays null until a binding or caller sets one.
        /// </summary>
        public static readonly BindableProperty TapTooLateCommandProperty =
            BindableProperty.Create(
                nameof(TapTooLateCommand),
                typeof(ICommand),
                typeof(VerantwoordingContextMenuView));

        public ICommand TapTooLateCommand
        {
            get { return (ICommand)GetValue(TapTooLateCommandProperty); }
            set { SetValue(TapTooLateCommandProperty, value); }
        }

        /// <summary>
        /// Typed as object so any value can be bound and carried through unchanged.
        /// </summary>
        public static readonly BindableProperty TapTooLateCommandParameterProperty =
            BindableProperty.Create(
                nameof(TapTooLateCommandParameter),
                typeof(object),
                typeof(VerantwoordingContextMenuView));

        public object TapTooLateCommandParameter
        {
            get { return GetValue(TapTooLateCommandParameterProperty); }
            set { SetValue(TapTooLateCommandParameterProperty, value); }
        }

        /// <summary>
        /// Defaults to string.Empty, so the text is an empty string rather than null until it is
        /// bound; the absent and present texts below use the same default.
        /// </summary>
        public static readonly BindableProperty TooLateTextProperty =
            BindableProperty.Create(
                nameof(TooLateText),
                typeof(string),
                typeof(VerantwoordingContextMenuView),
                string.Empty);

        public string TooLateText
        {
            get { return (string)GetValue(TooLateTextProperty); }
            set { SetValue(TooLateTextProperty, value); }
        }

        public static readonly BindableProperty TapAbsentCommandProperty =
            BindableProperty.Create(
                nameof(TapAbsentCommand),
                typeof(ICommand),
                typeof(VerantwoordingContextMenuView));

        public ICommand TapAbsentCommand
        {
            get { return (ICommand)GetValue(TapAbsentCommandProperty); }
            set { SetValue(TapAbsentCommandProperty, value); }
        }

        public static readonly BindableProperty TapAbsentCommandParameterProperty =
            BindableProperty.Create(
                nameof(TapAbsentCommandParameter),
                typeof(object),
                typeof(VerantwoordingContextMenuView));

        public object TapAbsentCommandParameter
        {
            get { return GetValue(TapAbsentCommandParameterProperty); }
            set { SetValue(TapAbsentCommandParameterProperty, value); }
        }

        public static readonly BindableProperty AbsentTextProperty =
            BindableProperty.Create(
                nameof(AbsentText),
                typeof(string),
                typeof(VerantwoordingContextMenuView),
                string.Empty);

        public string AbsentText
        {
            get { return (string)GetValue(AbsentTextProperty); }
            set { SetValue(AbsentTextProperty, value); }
        }

        public static readonly BindableProperty TapPresentCommandProperty =
            BindableProperty.Create(
                nameof(TapPresentCommand),
                typeof(object),
                typeof(VerantwoordingContextMenuView));

        public ICommand TapPresentCommand
        {
            get { return (ICommand)GetValue(TapPresentCommandProperty); }
            set { SetValue(TapPresentCommandProperty, value); }
        }

        public static readonly BindableProperty TapPresentCommandParameterProperty =
            BindableProperty.Create(
                nameof(TapPresentCommandParameter),
                typeof(object),
                typeof(VerantwoordingContextMenuView));

        public object TapPresentCommandParameter
        {
            get { return GetValue(TapPresentCommandParameterProperty); }
            set { SetValue(TapPresentCommandParameterProperty, value); }
        }

        public static readonly BindableProperty PresentTextProperty =
            BindableProperty.Create(
                nameof(PresentText),
                typeof(string),
                typeof(VerantwoordingContextMenuView),
                string.Empty);

        public string PresentText
        {
            get { return (string)GetValue(PresentTextProperty); }
            set { SetValue(PresentTextProperty, value); }
        }

        /// <summary>
        /// Each of the three state flags shares the same change callback; the new value it receives
        /// is ignored because UpdateItemVisibility reads the current property values directly.
        /// </summary>
        public static readonly BindableProperty TooLateIsActiveProperty =
            BindableProperty.Create(
                nameof(TooLateIsActive),
                typeof(bool),
                typeof(VerantwoordingContextMenuView),
                false,
                propertyChanged: (bindable, _, newValue) => UpdateItemVisibility(bindable));

        public bool TooLateIsActive
        {
            get { return (bool)GetValue(TooLateIsActiveProperty); }
            set { SetValue(TooLateIsActiveProperty, value); }
        }

        public static readonly BindableProperty AbsentIsActiveProperty =
            BindableProperty.Create(
                nameof(AbsentIsActive),
                typeof(bool),
                typeof(VerantwoordingContextMenuView),
                false,
                propertyChanged: (bindable, _, newValue) => UpdateItemVisibility(bindable));

        public bool AbsentIsActive
        {
            get { return (bool)GetValue(AbsentIsActiveProperty); }
            set { SetValue(AbsentIsActiveProperty, value); }
        }

        /// <summary>
        /// Changing this flag re-runs UpdateItemVisibility, and a true value forces ShowAbsent to
        /// false.
        /// </summary>
        public static readonly BindableProperty PresentInOtherLessonProperty =
            BindableProperty.Create(
                nameof(PresentInOtherLesson),
                typeof(bool),
                typeof(VerantwoordingContextMenuView),
                false,
                propertyChanged: (bindable, _, newValue) => UpdateItemVisibility(bindable));

        public bool PresentInOtherLesson
        {
            get { return (bool)GetValue(PresentInOtherLessonProperty); }
            set { SetValue(PresentInOtherLessonProperty, value); }
        }

        /// <summary>
        /// OneWayToSource means the view writes this value out to the bound source and never reads
        /// it back, which makes it an output of the control.
        /// </summary>
        public static readonly BindableProperty ShowAbsentProperty =
            BindableProperty.Create(
                nameof(ShowAbsent),
                typeof(bool),
                typeof(VerantwoordingContextMenuView),
                false,
                BindingMode.OneWayToSource);

        /// <summary>
        /// The private setter lets only UpdateItemVisibility change the value; outside code can
        /// read it or bind to it.
        /// </summary>
        public bool ShowAbsent
        {
            get { return (bool)GetValue(ShowAbsentProperty); }
            private set { SetValue(ShowAbsentProperty, value); }
        }

        /// <summary>
        /// Like ShowAbsent, this is an output flag, but its default is true.
        /// </summary>
        public static readonly BindableProperty ShowPresentProperty =
            BindableProperty.Create(
                nameof(ShowPresent),
                typeof(bool),
                typeof(VerantwoordingContextMenuView),
                true,
                BindingMode.OneWayToSource);

        public bool ShowPresent
        {
            get { return (bool)GetValue(ShowPresentProperty); }
            private set { SetValue(ShowPresentProperty, value); }
        }

        public VerantwoordingContextMenuView()
        {
            // Builds the XAML children, including the three menu items referenced by
            // IsVisiblePropertyChanged.
            InitializeComponent();
        }

        /// <summary>
        /// Static so it can be used by the property-changed delegates, which receive only the
        /// BindableObject and must pattern-match it back to this view.
        /// </summary>
        static void UpdateItemVisibility(BindableObject bindable)
        {
            if (bindable is VerantwoordingContextMenuView verantwoordingContextMenu)
            {
                // ShowAbsent is true only when AbsentIsActive is true and PresentInOtherLesson is
                // false. For example, AbsentIsActive=true and PresentInOtherLesson=false gives
                // true; setting PresentInOtherLesson to true then gives false. TooLateIsActive
                // also triggers this method but does not enter the expression.
                verantwoordingContextMenu.ShowAbsent = verantwoordingContextMenu.AbsentIsActive && !verantwoordingContextMenu.PresentInOtherLesson;
            }
        }
    }
}
