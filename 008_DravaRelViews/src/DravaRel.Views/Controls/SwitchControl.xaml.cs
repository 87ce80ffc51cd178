/*
 * Shows two side-by-side buttons that act as a two-way toggle bound through IsSwitched. Pressing
 * the side that is not currently selected flips IsSwitched, and any change to it, from a button or
 * from a binding, repaints both buttons so the selected side is filled. The constructor paints
 * once, because the default value never raises the change callback.
 */
using System.Windows.Input;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public partial class SwitchControl : Grid
    {
        public SwitchControl()
        {
            InitializeComponent();

            // The property-changed callback only runs on a change, so the initial false state must
            // be painted here.
            SetupButtonColors();
        }

        /// <summary>
        /// Only flips when the right side is selected; pressing the already selected left side does
        /// nothing.
        /// </summary>
        public ICommand LeftSwitchCommand => new Command(_ =>
        {
            if (IsSwitched)
                SwitchIt();
        });

        public ICommand RightSwitchCommand => new Command(_ =>
        {
            if (!IsSwitched)
                SwitchIt();
        });

        public static readonly BindableProperty LeftSwitchTextProperty =
            BindableProperty.Create(nameof(LeftSwitchText), typeof(string), typeof(SwitchControl), string.Empty);

        public string LeftSwitchText
        {
            get => (string) GetValue(LeftSwitchTextProperty);
            set => SetValue(LeftSwitchTextProperty, value);
        }


        public static readonly BindableProperty RightSwitchTextProperty =
            BindableProperty.Create(nameof(RightSwitchText), typeof(string), typeof(SwitchControl), string.Empty);

        public string RightSwitchText
        {
            get => (string) GetValue(RightSwitchTextProperty);
            set => SetValue(RightSwitchTextProperty, value);
        }


        /// <summary>
        /// TwoWay lets button presses write the new state back to the bound source.
        /// </summary>
        public static readonly BindableProperty IsSwitchedProperty =
            BindableProperty.Create(nameof(IsSwitched), typeof(bool), typeof(SwitchControl), false, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SwitchControl) bindable).SetupButtonColors());

        public bool IsSwitched
        {
            get => (bool) GetValue(IsSwitchedProperty);
            set => SetValue(IsSwitchedProperty, value);
        }


        #region Private Helper Functions

        private void SwitchIt()
        {
            IsSwitched = !IsSwitched;
            SetupButtonColors();
        }

        /// <summary>
        /// With IsSwitched false the left button gets white text on PrimaryDarker and the right is
        /// transparent; true mirrors this.
        /// </summary>
        private void SetupButtonColors()
        {
            leftButton.TextColor = IsSwitched ? Colors.PrimaryDarker : Colors.White;
            leftButton.BackgroundColor = IsSwitched ? Colors.Transparent : Colors.PrimaryDarker;

            rightButton.TextColor = !IsSwitched ? Colors.PrimaryDarker : Colors.White;
            rightButton.BackgroundColor = !IsSwitched ? Colors.Transparent : Colors.PrimaryDarker;
        }

        #endregion
    }
}
