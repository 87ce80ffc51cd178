/*
 * Gives the view its BindingContext from ViewModelLocator, then loads its XAML.
 */
using Magister.Core;
using Magister.UI.Converter;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Ouderavonden
{
	public partial class OuderavondDagdelenKiezerView
	{
		public OuderavondDagdelenKiezerView ( )
		{
			// Set before InitializeComponent, so XAML bindings resolve against this view model
			// right away.
			BindingContext = ViewModelLocator.DagdelenKiezerViewModel;

			InitializeComponent ( );
		}
	}
}
