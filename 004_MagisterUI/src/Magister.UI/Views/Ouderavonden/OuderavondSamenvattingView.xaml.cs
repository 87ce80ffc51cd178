/*
 * A StackLayout view whose content comes entirely from its paired XAML markup.
 */
using Magister.UI.Controls;
using Magister.UI.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Views.Ouderavonden {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OuderavondSamenvattingView : StackLayout {
        public OuderavondSamenvattingView() {
            // Builds the child elements declared in the XAML; without this call the layout stays
            // empty.
            InitializeComponent();
        }
    }
}
