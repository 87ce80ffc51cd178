/*
 * Code-behind for a Xamarin.Forms view whose layout comes from the linked XAML file.
 */
using System.CodeDom.Compiler;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.ToetsenWidgets {
    [ExcludeFromCodeCoverage]
    [XamlFilePath("Views/ToetsenWidgets/NewHerkansingView.xaml")]
    public partial class NewHerkansingView : ContentView {
        public NewHerkansingView() {
            // Builds the XAML-defined controls; without this call the view shows nothing.
            InitializeComponent();
        }
    }
}
