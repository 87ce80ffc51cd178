/*
 * Sets the page's title and menu.png icon, loads its XAML layout, then binds it to the view model
 * that the locator supplies.
 */
using Magister.Core;
using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
    public partial class HoofdMenuPage : BasePage
    {
        public HoofdMenuPage()
        {
            Title = "Magister";
            IconImageSource = "menu.png";
            InitializeComponent();
            BindingContext = ViewModelLocator.HoofdMenuViewModel;
        }
    }
}
