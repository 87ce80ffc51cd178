/*
 * Code-behind for a XAML page: the constructor builds the compiled layout, then gives its bindings
 * a view model from the locator.
 */
using Magister.Core;
using Magister.UI.Extension;
using CarouselView.FormsPlugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelkomCarouselPage : ContentPage
    {
        public WelkomCarouselPage()
        {
            InitializeComponent();
            // Bindings declared in the XAML read their values from this object.
            BindingContext = ViewModelLocator.WelkomViewModel;
        }
    }
}
