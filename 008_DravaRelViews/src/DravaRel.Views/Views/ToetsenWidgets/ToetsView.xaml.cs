/*
 * Grid-based view whose layout comes from its paired XAML markup.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.ToetsenWidgets
{
	[ExcludeFromCodeCoverage]
	public partial class ToetsView : Grid
	{
		public ToetsView()
		{
			// Loads the child controls declared in the XAML.
			InitializeComponent();
		}
	}
}
