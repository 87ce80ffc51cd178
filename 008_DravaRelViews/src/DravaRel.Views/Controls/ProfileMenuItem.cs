/*
 * A tappable menu row built in code: an icon, a text and a right-angle icon side by side in one
 * grid, with the whole row invoking TapCommand.
 */
using System.Windows.Input;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class ProfileMenuItem : ContentView
    {
        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(string), typeof(ProfileMenuItem), null);

        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(ProfileMenuItem), null);

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(ProfileMenuItem), null);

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

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public ProfileMenuItem()
        {
            // Columns: a fixed 24 units for the icon, Star for the text so it takes the remaining
            // width, and Auto for the angle icon.
            var grid = new Grid { Padding = new Thickness(16, 12), ColumnSpacing = 16 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(24) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            // Icon is bound as the label's text, so it holds a glyph string drawn in the regular
            // icon font, not an image.
            var icon = new RegularIconLabel { TextColor = Colors.PrimaryDefault, VerticalTextAlignment = TextAlignment.Center };
            icon.SetBinding(Label.TextProperty, new Binding(nameof(Icon), source: this));
            grid.Children.Add(icon, 0, 0);

            var label = new Label { TextColor = Colors.Grey900, VerticalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            grid.Children.Add(label, 1, 0);

            // The angle icon is fixed and not bound to any property.
            grid.Children.Add(new RegularIconLabel { Text = Icons.AngleRight, TextColor = Colors.Grey500, VerticalTextAlignment = TextAlignment.Center }, 2, 0);

            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(TapCommand), source: this));
            // The recognizer sits on the grid, so a tap anywhere in the row, padding included,
            // runs TapCommand. No CommandParameter is set, so the command receives null.
            grid.GestureRecognizers.Add(tap);
            Content = grid;
        }
    }
}
