/*
 * Control template that layers a bound snackbar and a floating plus button over the page content.
 * It puts them in a single-cell grid and binds them to properties of the templated page's
 * BindingContext.
 */
using DravaRel.ViewModels.Extensions;
using DravaRel.Views.Controls;
using Xamarin.Forms;

namespace DravaRel.Views.Templates
{
    public class MagisterTemplate : ControlTemplate
    {
        public MagisterTemplate() : base(Create)
        {
        }

        private static object Create()
        {
            var grid = new Grid { RowSpacing = 0, ColumnSpacing = 0 };
            // Added first, so the page content sits beneath the snackbar and the button, which
            // later grid children draw over.
            grid.Children.Add(new ContentPresenter());
            var snackbar = new Snackbar { VerticalOptions = LayoutOptions.End, IsVisible = false };
            // TemplateBinding resolves against the templated page, so this path reads SnackbarData
            // from that page's view model.
            snackbar.SetBinding(Snackbar.DataProperty, new TemplateBinding("BindingContext.SnackbarData", BindingMode.OneWay));
            grid.Children.Add(snackbar);
            // Anchored to the bottom-right corner, 16 units in from the right and bottom edges.
            var actionButton = new Button { Text = Icons.Plus, AutomationId = "ActionButton", HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 16, 16) };
            // Both visibility and the command come from the view model, so a page without these
            // properties shows no working button.
            actionButton.SetBinding(VisualElement.IsVisibleProperty, new TemplateBinding("BindingContext.IsActionButtonVisible", BindingMode.OneWay));
            actionButton.SetBinding(Button.CommandProperty, new TemplateBinding("BindingContext.ActionButtonCommand", BindingMode.OneWay));
            grid.Children.Add(actionButton);
            return grid;
        }
    }
}
