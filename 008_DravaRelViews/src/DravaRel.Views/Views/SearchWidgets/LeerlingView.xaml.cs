/*
 * Code-behind for a Xamarin.Forms cell whose layout comes entirely from its paired XAML file.
 */
using DravaRel.Models.Entities.Personen;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.SearchWidgets
{
    [XamlFilePath("Views/SearchWidgets/LeerlingView.xaml")]
    public partial class LeerlingView : ViewCell
    {
        public LeerlingView()
        {
            // Builds the layout defined in the XAML; named child elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
