/*
 * Start-page card that lists announcements, built in code rather than XAML. It binds to the
 * surrounding view model. The bold header opens all announcements through MededelingenCommand. A
 * grey notice shows while there are no unread announcements. Each item of MededelingenCollection
 * renders as a MededelingView that sends itself to MededelingSelectedCommand when tapped.
 */
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.Views.Converters;
using DravaRel.Views.Views.MededelingenWidgets;
using Xamarin.Forms;

namespace DravaRel.Views.Pages
{
    public class StartMededelingenView : ContentView
    {
        public StartMededelingenView()
        {
            var stack = new StackLayout { Spacing = 8 };

            var header = new Label { AutomationId = "MededelingenTitle", Text = AppResources.AllAnnouncementsLabel, FontAttributes = FontAttributes.Bold };
            var headerTap = new TapGestureRecognizer();
            // The binding resolves against the view's inherited BindingContext, so the view model
            // must expose MededelingenCommand.
            headerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("MededelingenCommand"));
            header.GestureRecognizers.Add(headerTap);
            stack.Children.Add(header);

            var geenMededelingen = new Label { AutomationId = "GeenMededelingen", Text = AppResources.NoNewAnnouncementsLabel, TextColor = Colors.Grey500 };
            // The negation converter shows this label exactly when HasCurrentUnreadMededelingen is
            // false or missing.
            geenMededelingen.SetBinding(IsVisibleProperty, new Binding("HasCurrentUnreadMededelingen", converter: new BoolNegationConverter()));
            stack.Children.Add(geenMededelingen);

            var mededelingen = new StackLayout { AutomationId = "Mededelingen", Spacing = 8 };
            BindableLayout.SetItemTemplate(mededelingen, new DataTemplate(() =>
            {
                var view = new MededelingView();
                var tap = new TapGestureRecognizer();
                // Inside the item template the BindingContext is the announcement itself. The
                // source is therefore set to this outer view so the command is taken from the
                // page's view model.
                tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.MededelingSelectedCommand", source: this));
                // The "." path passes the tapped announcement as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                view.GestureRecognizers.Add(tap);
                return view;
            }));
            mededelingen.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("MededelingenCollection"));
            stack.Children.Add(mededelingen);

            // The stack is wrapped in a Frame with 16 units of padding on every side.
            Content = new Frame { Padding = new Thickness(16), Content = stack };
        }
    }
}
