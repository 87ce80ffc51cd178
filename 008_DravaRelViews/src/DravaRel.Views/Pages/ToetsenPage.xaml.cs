/*
 * Xamarin.Forms page code-behind that only loads its layout from compiled XAML.
 */
using System.Diagnostics.CodeAnalysis;
using DravaRel.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
	[ExcludeFromCodeCoverage]
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ToetsenPage : ContentPage
	{
		public ToetsenPage()
		{
			// Builds the controls declared in the page's XAML; without this call the page stays
			// empty.
			InitializeComponent();
		}
	}
}
