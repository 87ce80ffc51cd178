/*
 * Label drawn in the custom icon font that runs a bindable command when tapped.
 */
using System.Windows.Input;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class CustomIconLabel : Label
    {
        /// <summary>
        /// Each new Command value goes onto the single tap recognizer, which is attached on the
        /// first change only. Setting null keeps the recognizer attached with no command.
        /// </summary>
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand),
            typeof(CustomIconLabel), null, propertyChanged: (b, o, n) => ((CustomIconLabel) b).SetCommand((ICommand) n));

        public static readonly BindableProperty TouchColorProperty =
            BindableProperty.Create(nameof(TouchColor), typeof(Color), typeof(CustomIconLabel), Color.Default);

        /// <summary>
        /// One recognizer per label, reused so repeated Command changes do not stack up tap
        /// handlers.
        /// </summary>
        private readonly TapGestureRecognizer tap = new TapGestureRecognizer();

        public CustomIconLabel()
        {
            FontFamily = Icons.CustomFont;
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public Color TouchColor
        {
            get => (Color) GetValue(TouchColorProperty);
            set => SetValue(TouchColorProperty, value);
        }

        private void SetCommand(ICommand command)
        {
            tap.Command = command;
            if (!GestureRecognizers.Contains(tap))
                GestureRecognizers.Add(tap);
        }
    }
}
