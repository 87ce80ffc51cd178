/*
 * Code-behind for a XAML page that binds to a view model from a shared locator, then builds its
 * controls.
 */
using Magister.UI.Views.Base;
using DravaRel.Views.Controls;
using Magister.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    [XamlFilePath("Views/StudiewijzerOnderdelenPage.xaml")]
    public partial class StudiewijzerOnderdelenPage : BasePage
    {
        public StudiewijzerOnderdelenPage()
        {
            // Set before InitializeComponent, so the XAML bindings find their source as soon as
            // they are created.
            BindingContext = ViewModelLocator.StudiewijzerOnderdelenViewModel;
            InitializeComponent();
        }
    }
}
