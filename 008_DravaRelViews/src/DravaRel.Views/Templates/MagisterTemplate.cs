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
            grid.Children.Add(new ContentPresenter());
            var snackbar = new Snackbar { VerticalOptions = LayoutOptions.End, IsVisible = false };
            snackbar.SetBinding(Snackbar.DataProperty, new TemplateBinding("BindingContext.SnackbarData", BindingMode.OneWay));
            grid.Children.Add(snackbar);
            return grid;
        }
    }
}
