/*
 * A status bar built on StackLayout exposes four bindable properties: a done flag, an optional
 * timestamp, a flag for a status bar saying no registrations are possible, and a command.
 * Assigning the command shows or hides the NuVerantwoordenView element, and a tap on that element
 * runs the command. The constructor loads the XAML before attaching the tap handler.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VerantwoordStatusWidget : StackLayout
    {
        /// <summary>
        /// All three value properties bind one-way, so the widget only displays them and never
        /// writes them back.
        /// </summary>
        public static readonly BindableProperty IsVerantwoordProperty =
            BindableProperty.Create("IsVerantwoord", typeof(bool), typeof(VerantwoordStatusWidget), false, BindingMode.OneWay);

        public static readonly BindableProperty VerantwoordOpProperty =
            BindableProperty.Create("VerantwoordOp", typeof(DateTime?), typeof(VerantwoordStatusWidget), null, BindingMode.OneWay);

        public static readonly BindableProperty ShowNoRegistrationsPossibleStatusBarProperty =
            BindableProperty.Create("ShowNoRegistrationsPossibleStatusBar", typeof(bool), typeof(VerantwoordStatusWidget), false, BindingMode.OneWay);

        /// <summary>
        /// The default is null and no change fires at construction, so NuVerantwoordenView keeps
        /// its XAML visibility until a command is first assigned.
        /// </summary>
        public static readonly BindableProperty VerantwoordCommandProperty =
            BindableProperty.Create("VerantwoordCommand", typeof(ICommand), typeof(ICommand), null, propertyChanged: VerantwoordCommandPropertyChanged);

        public VerantwoordStatusWidget()
        {
            InitializeComponent();
            // This has to run after InitializeComponent, because NuVerantwoordenView is set up
            // there.
            AddGestureToVerantwoordLabel();
        }

        public bool IsVerantwoord
        {
            set { SetValue(IsVerantwoordProperty, value); }
            get { return (bool)GetValue(IsVerantwoordProperty); }
        }

        public DateTime? VerantwoordOp
        {
            set { SetValue(VerantwoordOpProperty, value); }
            get { return (DateTime?)GetValue(VerantwoordOpProperty); }
        }

        public bool ShowNoRegistrationsPossibleStatusBar
        {
            set { SetValue(ShowNoRegistrationsPossibleStatusBarProperty, value); }
            get { return (bool)GetValue(ShowNoRegistrationsPossibleStatusBarProperty); }
        }

        public ICommand VerantwoordCommand
        {
            set { SetValue(VerantwoordCommandProperty, value); }
            get { return (ICommand)GetValue(VerantwoordCommandProperty); }
        }

        private static void VerantwoordCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (VerantwoordStatusWidget)bindable;
            control.VerantwoordCommand = (ICommand)newValue;
            // Setting a command shows the tappable element, and clearing it back to null hides it
            // again.
            control.NuVerantwoordenView.IsVisible = newValue != null;
        }

        private void AddGestureToVerantwoordLabel()
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                // The command is read again on each tap, so a later rebinding takes effect.
                // CanExecute gets a null parameter, the same value that Execute receives.
                if (VerantwoordCommand != null && VerantwoordCommand.CanExecute(null))
                {
                    VerantwoordCommand.Execute(null);
                }
            };
            NuVerantwoordenView.GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
