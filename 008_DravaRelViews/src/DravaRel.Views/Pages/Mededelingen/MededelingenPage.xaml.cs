using Xamarin.Forms;

namespace DravaRel.Views.Pages.Mededelingen {
    public partial class MededelingenPage : ContentPage {
        /// <summary>
        /// Only loads the XAML, and the page has no further code-behind.
        /// </summary>
        public MededelingenPage() {
            InitializeComponent();
        }
    }
}
