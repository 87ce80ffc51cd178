/*
 * Xamarin.Forms page code-behind; its layout comes entirely from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
	public partial class ProfielPage : ContentPage
	{
		public ProfielPage()
		{
			// Builds the XAML-declared controls; must run before accessing them.
			InitializeComponent();
		}
	}
}
