/*
 * Code-behind for a XAML resource dictionary. Its constructor loads the dictionary's declared
 * resources.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Magister.UI.Themes
{
    [XamlFilePath("Themes/MagisterLoStyle.xaml")]
    public partial class MagisterLoStyle : ResourceDictionary
    {
        public MagisterLoStyle()
        {
            // Fills this dictionary from its XAML.
            InitializeComponent();
        }
    }
}
