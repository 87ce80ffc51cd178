using Pelmefen.UI.Controls;
using Pelmefen.UI.Extension;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelmefen.UI.Views.Ouderavonden {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OuderavondSamenvattingView : StackLayout {
        public OuderavondSamenvattingView() {
            InitializeComponent();
        }
    }
}
