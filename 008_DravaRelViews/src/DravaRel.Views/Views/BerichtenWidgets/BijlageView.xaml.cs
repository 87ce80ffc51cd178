/*
 * Code-behind whose constructor builds this BorderView's XAML-declared content, compiled at build
 * time.
 */
using Xamarin.Forms.Xaml;

using XamEffects;

namespace DravaRel.Views.Views.BerichtenWidgets
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BijlageView : BorderView
	{
		/// <summary>
		/// Without InitializeComponent, the view's XAML-declared children would never be created.
		/// </summary>
		public BijlageView() { InitializeComponent(); }
	}
}
