/*
 * Grid-based view whose content is built from its companion XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.MededelingenWidgets
{
    public partial class MededelingView : Grid
    {
        public MededelingView()
        {
            // Builds the XAML-declared children; named elements are null before this call.
            InitializeComponent();
        }
    }
}
