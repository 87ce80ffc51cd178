/*
 * Code-behind page that takes its view model from ViewModelLocator, then builds its XAML layout.
 */
using Magister.Core;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Ouderavonden
{
    [XamlFilePath("Views/Ouderavonden/OuderavondBelangrijkeInformatieView.xaml")]
    public partial class OuderavondBelangrijkeInformatieView : BasePage
	{
		public OuderavondBelangrijkeInformatieView ()
		{
		    // Set before InitializeComponent so the XAML bindings find this view model as elements
		    // are created.
		    BindingContext = ViewModelLocator.OuderavondBelangrijkeInformatieViewModel;

            InitializeComponent();
		}
	}
}
