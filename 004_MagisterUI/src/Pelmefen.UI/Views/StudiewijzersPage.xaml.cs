using Pelmefen.Core;
using Pelmefen.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelmefen.UI.Views
{
	public partial class StudiewijzersPage : BasePage
	{
		public StudiewijzersPage ()
		{
			BindingContext = ViewModelLocator.StudiewijzersViewModel;
			InitializeComponent ();
		}
	}
}
