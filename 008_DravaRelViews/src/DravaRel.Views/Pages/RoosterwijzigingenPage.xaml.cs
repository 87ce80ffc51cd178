/*
 * Content page whose layout comes wholly from its compiled XAML, with no logic of its own.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DravaRel.Views.Controls;

namespace DravaRel.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RoosterwijzigingenPage : ContentPage
	{
		public RoosterwijzigingenPage ()
		{
			// Builds the XAML layout; named elements stay null until this runs.
			InitializeComponent();
		}
	}
}
