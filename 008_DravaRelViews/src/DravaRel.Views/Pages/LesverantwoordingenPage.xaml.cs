/*
 * Xamarin.Forms page whose content is built from its XAML markup at construction.
 */
using Xamarin.Forms;

namespace DravaRel.Views.Pages {
    public partial class LesverantwoordingenPage : ContentPage {
        public LesverantwoordingenPage ()
		{
			InitializeComponent (); 
		}
	}
}
