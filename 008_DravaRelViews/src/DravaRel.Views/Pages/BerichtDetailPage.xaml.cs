/*
 * Code-behind for a Xamarin.Forms content page whose layout comes from its paired XAML file.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    [XamlFilePath("Pages/Berichten/BerichtDetailPage.xaml")]
    public partial class BerichtDetailPage : ContentPage
    {
        public BerichtDetailPage()
        {
            // Loads the XAML-defined controls; named elements are unavailable until this call
            // returns.
            InitializeComponent();
        }
    }
}
