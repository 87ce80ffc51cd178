/*
 * Xamarin.Forms content page whose constructor only loads its XAML layout; the page is excluded
 * from code coverage.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms;

namespace DravaRel.Views.Pages
{
    [ExcludeFromCodeCoverage]
    public partial class ToetsResultatenPage : ContentPage
    {
        public ToetsResultatenPage()
        {
            // Builds the controls from the XAML markup; named elements stay null until this call
            // runs.
            InitializeComponent();
        }
    }
}
