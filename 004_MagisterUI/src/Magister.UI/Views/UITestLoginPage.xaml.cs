/*
 * Code-behind for a Xamarin.Forms page whose layout is built from XAML.
 */
using Xamarin.Forms;
namespace Magister.UI.Views
{
    public partial class UITestLoginPage : ContentPage
    {
        public UITestLoginPage()
        {
            // Builds the page's controls from its XAML markup.
            InitializeComponent();
        }
    }
}
