/*
 * Hint banner that shows a bulb icon, a message and a close icon in one horizontal row on the
 * WarningTagBackgroundColor resource. Property-changed callbacks push Message and HideCommand
 * straight into the inner labels, so the labels change only when those bindable values change. The
 * close icon runs HideCommand through CustomIconLabel's tap recognizer.
 */
using System.Windows.Input;
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class HintMessageControl : ContentView
    {
        /// <summary>
        /// The default of string.Empty does not fire the callback, so the label stays without text
        /// until Message is set.
        /// </summary>
        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string),
            typeof(HintMessageControl), string.Empty, propertyChanged: (b, o, n) => ((HintMessageControl) b).messageLabel.Text = (string) n);

        public static readonly BindableProperty HideCommandProperty = BindableProperty.Create(nameof(HideCommand), typeof(ICommand),
            typeof(HintMessageControl), null, propertyChanged: (b, o, n) => ((HintMessageControl) b).closeLabel.Command = (ICommand) n);

        private readonly Label messageLabel = new Label { FontSize = 14, VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
        /// <summary>
        /// The AutomationId gives UI automation a fixed handle for the close icon.
        /// </summary>
        private readonly CustomIconLabel closeLabel = new CustomIconLabel { Text = Icons.Annuleren, AutomationId = "HintMessageSluiten", VerticalOptions = LayoutOptions.Center };

        public HintMessageControl()
        {
            Padding = new Thickness(8);
            // Set as a dynamic resource, so the background updates when that resource's value
            // changes later.
            SetDynamicResource(BackgroundColorProperty, "WarningTagBackgroundColor");
            Content = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { new CustomIconLabel { Text = Icons.Bulb, VerticalOptions = LayoutOptions.Center }, messageLabel, closeLabel }
            };
        }

        public string Message
        {
            get => (string) GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public ICommand HideCommand
        {
            get => (ICommand) GetValue(HideCommandProperty);
            set => SetValue(HideCommandProperty, value);
        }
    }
}
