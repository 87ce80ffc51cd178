/*
 * Xamarin.Forms page with no logic; its content comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WaitPage : ContentPage
	{
		public WaitPage()
		{
			// Loads that XAML; omitting it leaves the page empty.
			InitializeComponent();
		}
	}
}
