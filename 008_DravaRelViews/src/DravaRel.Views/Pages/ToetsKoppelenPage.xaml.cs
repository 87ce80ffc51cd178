/*
 * Builds a compiled XAML page and hides its navigation bar when shown inside a NavigationPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToetsKoppelenPage : ContentPage
	{
		public ToetsKoppelenPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
