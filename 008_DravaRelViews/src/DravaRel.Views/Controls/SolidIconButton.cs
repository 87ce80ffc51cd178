/*
 * A horizontal icon-and-text button built in code. It is a StackLayout whose automation id,
 * background, icon, text and text color are all bound to this control's properties, and a tap on
 * it runs TapCommand.
 */
using System.Windows.Input;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class SolidIconButton : ContentView
    {
        /// <summary>
        /// ButtonAutomationId is forwarded to the inner StackLayout rather than set on this
        /// ContentView.
        /// </summary>
        public static readonly BindableProperty ButtonAutomationIdProperty =
            BindableProperty.Create(nameof(ButtonAutomationId), typeof(string), typeof(SolidIconButton), null);

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(SolidIconButton), null);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(SolidIconButton), null);

        /// <summary>
        /// Defaults: a white background, and the primary color for both the icon and the text.
        /// </summary>
        public static readonly BindableProperty ButtonColorProperty =
            BindableProperty.Create(nameof(ButtonColor), typeof(Color), typeof(SolidIconButton), Colors.White);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SolidIconButton), Colors.PrimaryDefault);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SolidIconButton), null);

        public string ButtonAutomationId
        {
            get => (string)GetValue(ButtonAutomationIdProperty);
            set => SetValue(ButtonAutomationIdProperty, value);
        }

        public string Icon
        {
            get => (string)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        public Color ButtonColor
        {
            get => (Color)GetValue(ButtonColorProperty);
            set => SetValue(ButtonColorProperty, value);
        }

        public Color TextColor
        {
            get => (Color)GetValue(TextColorProperty);
            set => SetValue(TextColorProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public SolidIconButton()
        {
            // Padding is 16 by 12 with 8 units between icon and text, and FillAndExpand lets the
            // row take the full width it is given.
            var button = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(16, 12),
                Spacing = 8
            };
            // Bindings use this control as source, so the control's own properties feed the inner
            // views instead of its BindingContext.
            button.SetBinding(AutomationIdProperty, new Binding(nameof(ButtonAutomationId), source: this));
            button.SetBinding(BackgroundColorProperty, new Binding(nameof(ButtonColor), source: this));

            // EndAndExpand on the icon and StartAndExpand on the label split the extra width
            // between them. The icon keeps to the right of its share and the label to the left of
            // its share, so the pair sits at the middle. Example: width 300 minus 32 padding and 8
            // spacing leaves 260; with a 20-unit icon and an 80-unit label, 160 is spare, 80 each.
            // The icon spans 96–116 and the label 124–204, centered on 150.
            var icon = new SolidIconLabel { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.EndAndExpand };
            icon.SetBinding(Label.TextProperty, new Binding(nameof(Icon), source: this));
            icon.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            button.Children.Add(icon);

            var label = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.StartAndExpand };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            // TextColor colors both the icon and the label.
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(TextColor), source: this));
            button.Children.Add(label);

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(TapCommand), source: this));
            // The recognizer is on the whole StackLayout, so a tap anywhere on the button, padding
            // included, runs TapCommand with a null parameter.
            button.GestureRecognizers.Add(tap);
            Content = button;
        }
    }
}
