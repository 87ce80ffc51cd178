/*
 * Builds, in code, a 56-unit-high header bar for modal pages. It has a cancel label on the left, a
 * bold centered title, and on the right a done label and an options icon that share one grid cell.
 * Every inner label binds to this control's own properties with the control itself as source, so a
 * page sets titles, texts and commands on the header and the labels follow. The done and options
 * labels are visible only while their command is non-null.
 */
using System.Windows.Input;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class ModalPageHeader : ContentView
    {
        public static readonly BindableProperty TitleProperty =
            BindableProperty.Create(nameof(Title), typeof(string), typeof(ModalPageHeader), null);

        /// <summary>
        /// The default cancel and done texts are read from AppResources once, when these static
        /// fields are initialized.
        /// </summary>
        public static readonly BindableProperty CancelTextProperty =
            BindableProperty.Create(nameof(CancelText), typeof(string), typeof(ModalPageHeader), AppResources.CancelLabel);

        public static readonly BindableProperty CancelIsVisibleProperty =
            BindableProperty.Create(nameof(CancelIsVisible), typeof(bool), typeof(ModalPageHeader), true);

        public static readonly BindableProperty CancelCommandProperty =
            BindableProperty.Create(nameof(CancelCommand), typeof(ICommand), typeof(ModalPageHeader), null);

        public static readonly BindableProperty DoneTextProperty =
            BindableProperty.Create(nameof(DoneText), typeof(string), typeof(ModalPageHeader), AppResources.DoneLabel);

        /// <summary>
        /// A non-null DoneCommand shows the done label and null hides it again; OptionsCommand
        /// follows the same rule.
        /// </summary>
        public static readonly BindableProperty DoneCommandProperty =
            BindableProperty.Create(nameof(DoneCommand), typeof(ICommand), typeof(ModalPageHeader), null,
                propertyChanged: (b, o, n) => ((ModalPageHeader)b).done.IsVisible = n != null);

        public static readonly BindableProperty IsDoneEnabledProperty =
            BindableProperty.Create(nameof(IsDoneEnabled), typeof(bool), typeof(ModalPageHeader), true);

        public static readonly BindableProperty OptionsCommandProperty =
            BindableProperty.Create(nameof(OptionsCommand), typeof(ICommand), typeof(ModalPageHeader), null,
                propertyChanged: (b, o, n) => ((ModalPageHeader)b).options.IsVisible = n != null);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public string CancelText
        {
            get => (string)GetValue(CancelTextProperty);
            set => SetValue(CancelTextProperty, value);
        }

        public bool CancelIsVisible
        {
            get => (bool)GetValue(CancelIsVisibleProperty);
            set => SetValue(CancelIsVisibleProperty, value);
        }

        public ICommand CancelCommand
        {
            get => (ICommand)GetValue(CancelCommandProperty);
            set => SetValue(CancelCommandProperty, value);
        }

        public string DoneText
        {
            get => (string)GetValue(DoneTextProperty);
            set => SetValue(DoneTextProperty, value);
        }

        public ICommand DoneCommand
        {
            get => (ICommand)GetValue(DoneCommandProperty);
            set => SetValue(DoneCommandProperty, value);
        }

        public bool IsDoneEnabled
        {
            get => (bool)GetValue(IsDoneEnabledProperty);
            set => SetValue(IsDoneEnabledProperty, value);
        }

        public ICommand OptionsCommand
        {
            get => (ICommand)GetValue(OptionsCommandProperty);
            set => SetValue(OptionsCommandProperty, value);
        }

        /// <summary>
        /// These labels are kept as fields so the static change handlers of DoneCommand and
        /// OptionsCommand can toggle their visibility.
        /// </summary>
        private readonly Label done;
        private readonly Label options;

        public ModalPageHeader()
        {
            // Columns: Auto for cancel, Star for the title so it takes the remaining width, and
            // Auto for done and options.
            var grid = new Grid { BackgroundColor = Colors.PrimaryDarker, Padding = new Thickness(8, 0), HeightRequest = 56, ColumnSpacing = 8 };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var cancel = CreateLabel("CancelButton", nameof(CancelText), nameof(CancelCommand));
            // CancelIsVisible drives the cancel label's visibility directly.
            cancel.SetBinding(IsVisibleProperty, new Binding(nameof(CancelIsVisible), source: this));
            grid.Children.Add(cancel, 0, 0);

            var title = CreateLabel("ModalPageTitle", nameof(Title), null);
            title.FontAttributes = FontAttributes.Bold;
            title.HorizontalTextAlignment = TextAlignment.Center;
            title.LineBreakMode = LineBreakMode.TailTruncation;
            grid.Children.Add(title, 1, 0);

            done = CreateLabel("DoneButton", nameof(DoneText), nameof(DoneCommand));
            // Starts hidden because the null default never fires the property-changed handler; the
            // label appears once DoneCommand is set.
            done.IsVisible = false;
            // IsDoneEnabled drives the label's IsEnabled, separately from its visibility.
            done.SetBinding(IsEnabledProperty, new Binding(nameof(IsDoneEnabled), source: this));
            grid.Children.Add(done, 2, 0);

            // Has no text binding; its text is the fixed ellipsis icon in the solid icon font.
            options = CreateLabel("OptionsButton", null, nameof(OptionsCommand));
            options.FontFamily = Icons.SolidFont;
            options.Text = Icons.EllipsisV;
            options.IsVisible = false;
            grid.Children.Add(options, 2, 0);

            Content = grid;
        }

        /// <summary>
        /// Creates a white, vertically centered label. A null textProperty leaves the text unbound,
        /// and a null commandProperty adds no tap recognizer, as with the title. Both bindings use
        /// this control as source, independent of the inherited BindingContext.
        /// </summary>
        private Label CreateLabel(string automationId, string textProperty, string commandProperty)
        {
            var label = new Label { AutomationId = automationId, TextColor = Colors.White, VerticalTextAlignment = TextAlignment.Center };
            if (textProperty != null)
                label.SetBinding(Label.TextProperty, new Binding(textProperty, source: this));
            if (commandProperty != null)
            {
                var tap = new TapGestureRecognizer();
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(commandProperty, source: this));
                label.GestureRecognizers.Add(tap);
            }
            return label;
        }
    }
}
