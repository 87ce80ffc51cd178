/*
 * Builds the row template for a list of grades, where each cell stacks a button and a small grey
 * note. The button shows the row's code through a converter and, when tapped, runs a command from
 * an outer binding context with the whole row as its parameter. The note shows only when the row
 * has a message. Converters are looked up by key in the page's resources first, then the
 * application's.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using DravaRel.ViewModels.Extensions;

namespace DravaRel.Views.Pages
{
    public partial class ToetsResultaatInvoerenPage : ContentPage
    {
        private DataTemplate LoadDataTemplate()
        {
            return new DataTemplate(() =>
            {
                var cell = new ViewCell();
                // Gives each generated cell its own name scope, so cells don't share one.
                NameScope.SetNameScope(cell, new NameScope());

                var spCijferTekst = new StackLayout()
                {
                    AutomationId = "CijferTekstEntry",
                    Spacing = 0
                };

                var btnCijferTekst = new Button
                {
                    AutomationId = "CijferTekstWaarde",

                    StyleClass = new System.Collections.Generic.List<string>()
                    {
                        "CijferTekstButton"
                    }
                };
                // If the converter key isn't found, FindConverter returns null and the raw Item
                // value is shown.
                btnCijferTekst.SetBinding(Button.TextProperty, new Binding("Item", converter: FindConverter("EmptyCijferTekstCodeConverter")));
                // The command comes from the source's BindingContext, not from the row's own
                // context, which is the row item.
                btnCijferTekst.SetBinding(Button.CommandProperty, new Binding("BindingContext.CijferTekstSelectedCommand", source: grid));
                // "." passes the whole row object to the command.
                btnCijferTekst.SetBinding(Button.CommandParameterProperty, new Binding("."));

                spCijferTekst.Children.Add(btnCijferTekst);

                var lblTeltNietMee = new Label()
                {
                    AutomationId = "TeltNietMee",
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    Margin = new Thickness(0, 4, 0, -8),
                    HorizontalTextAlignment = TextAlignment.Center,
                    TextColor = Colors.Grey500
                };
                // Visibility and text bind to the same message, so an empty message hides the
                // label.
                lblTeltNietMee.SetBinding(VisualElement.IsVisibleProperty, new Binding("TeltNietMeeMessage", converter: FindConverter("StringHasValueToBoolConverter")));
                lblTeltNietMee.SetBinding(Label.TextProperty, new Binding("TeltNietMeeMessage"));

                spCijferTekst.Children.Add(lblTeltNietMee);
                cell.View = spCijferTekst;
                return cell;
            });
        }

        private IValueConverter FindConverter(string key)
        {
            object value;
            // Page resources win over application resources; a value of another type gives null.
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as IValueConverter;
            return null;
        }
    }
}
