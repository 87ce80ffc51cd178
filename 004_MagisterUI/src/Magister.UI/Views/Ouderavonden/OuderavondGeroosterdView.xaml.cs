/*
 * A StackLayout view whose children come entirely from its XAML markup.
 */
using Xamarin.Forms;

namespace Magister.UI.Views.Ouderavonden
{
    public partial class OuderavondGeroosterdView : StackLayout
    {
        public OuderavondGeroosterdView()
        {
            InitializeComponent();
        }
    }
}
