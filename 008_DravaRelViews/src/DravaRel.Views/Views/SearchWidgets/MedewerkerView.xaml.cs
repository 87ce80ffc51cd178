/*
 * Code-behind for a Xamarin.Forms list cell whose content is defined in build-time-compiled XAML.
 */
using DravaRel.Models.Entities.Personen;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.SearchWidgets
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class MedewerkerView : ViewCell
	{
		public MedewerkerView ()
		{
			// Builds the XAML-declared content; named elements are null until this runs.
			InitializeComponent ();
		}
	}
}
