/*
 * Code-behind for a StackLayout whose children come from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.BerichtenWidgets
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BijlagenView : StackLayout
    {
        public BijlagenView()
        {
            // Without this call the XAML children are never created.
            InitializeComponent();
        }
    }
}
