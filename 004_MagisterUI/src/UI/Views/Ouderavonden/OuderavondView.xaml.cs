/*
 * Code-behind for a ScrollView whose content is declared in XAML.
 */
using DravaRel.ViewModels.Ouderavonden;
using Xamarin.Forms;

namespace Magister.UI.Views.Ouderavonden
{
    public partial class OuderavondView : ScrollView
	{
		public OuderavondView ()
		{
			// Loads the paired XAML markup, creating the declared child controls.
			InitializeComponent ();
		}
	}
}
