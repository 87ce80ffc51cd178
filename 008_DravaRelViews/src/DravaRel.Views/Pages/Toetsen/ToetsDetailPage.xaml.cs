/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML.
 */
namespace DravaRel.Views.Pages
{
    using System.Diagnostics.CodeAnalysis;

    using Xamarin.Forms;

    [ExcludeFromCodeCoverage]
    public partial class ToetsDetailPage : ContentPage
    {
        public ToetsDetailPage()
        {
            // Builds the XAML-defined controls.
            InitializeComponent();
        }
    }
}
