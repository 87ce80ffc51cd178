/*
 * A Xamarin.Forms list cell whose contents are built from its paired XAML markup.
 */
namespace DravaRel.Views.Views.AfsprakenWidgets {
    
    
    public partial class GeenAfspraakView : global::Xamarin.Forms.ViewCell {
        
        public GeenAfspraakView() {
            // Builds the XAML-declared child views when the cell is constructed.
            this.InitializeComponent();
        }
    }
}
