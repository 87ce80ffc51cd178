/*
 * Code-behind that attaches XAML markup to a CustomListView subclass.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views {
	public partial class VerantwoordingenView : Controls.CustomListView {
		public VerantwoordingenView() {
			// Loads the XAML layout; named elements exist only after this call.
			InitializeComponent();
		}
	}
}
