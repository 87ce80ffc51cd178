/*
 * Builds a Xamarin.Forms content page from its generated XAML layout, adding no behaviour.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DravaRel.ViewModels;

namespace DravaRel.Views.Pages.Mededelingen {
    public partial class MededelingDetailPage : ContentPage {
        public MededelingDetailPage() {
            // Runs first so the controls declared in the XAML exist before use.
            InitializeComponent();
        }
    }
}
