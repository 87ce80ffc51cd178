/*
 * Test-detail card summarising results, built in code and bound to the surrounding view model. A
 * two-column grid holds the bold title with a chevron, the count of failing results, and the
 * higher and lower counts. A busy indicator takes the right column while IsBusy is true.
 */
using DravaRel.Views.Controls;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using Xamarin.Forms;

namespace DravaRel.Views.Views.ToetsenWidgets
{
    public class ToetsDetailResultatenView : ContentView
    {
        public ToetsDetailResultatenView()
        {
            var grid = new Grid { RowSpacing = 4, ColumnSpacing = 16 };
            // The first column takes all remaining width for the text. The second sizes to its
            // content, holding the chevron and the busy indicator.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var title = new Label { AutomationId = "ResultatenTitle", Text = AppResources.ToetsResultatenLabel, FontAttributes = FontAttributes.Bold };
            grid.Children.Add(title, 0, 0);
            grid.Children.Add(new RegularIconLabel { Text = Icons.AngleRight, TextColor = Colors.Grey500, VerticalTextAlignment = TextAlignment.Center }, 1, 0);

            var onvoldoendes = new Label { AutomationId = "Onvoldoendes", TextColor = Colors.Grey700 };
            // The format is built once at construction from the resource text in lower case. For
            // Onvoldoendes = 3 it renders "3" followed by that lowered label, and later culture
            // changes do not reach it.
            onvoldoendes.SetBinding(Label.TextProperty, new Binding("Onvoldoendes", stringFormat: "{0} " + AppResources.OnvoldoendesLabel.ToLowerInvariant()));
            grid.Children.Add(onvoldoendes, 0, 1);

            var hoger = new Label { AutomationId = "Hoger", TextColor = Colors.Grey700 };
            hoger.SetBinding(Label.TextProperty, new Binding("Hoger", stringFormat: "{0} hoger"));
            // The higher and lower lines are both shown only while ShowChanges is true.
            hoger.SetBinding(IsVisibleProperty, new Binding("ShowChanges"));
            grid.Children.Add(hoger, 0, 2);

            var lager = new Label { AutomationId = "Lager", TextColor = Colors.Grey700 };
            lager.SetBinding(Label.TextProperty, new Binding("Lager", stringFormat: "{0} lager"));
            lager.SetBinding(IsVisibleProperty, new Binding("ShowChanges"));
            grid.Children.Add(lager, 0, 3);

            var busy = new ActivityIndicator { Color = Colors.PrimaryDefault };
            busy.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("IsBusy"));
            // The indicator spins and takes space only while IsBusy is true. It shares row 1 with
            // the failing-results count.
            busy.SetBinding(IsVisibleProperty, new Binding("IsBusy"));
            grid.Children.Add(busy, 1, 1);

            Content = grid;
        }
    }
}
