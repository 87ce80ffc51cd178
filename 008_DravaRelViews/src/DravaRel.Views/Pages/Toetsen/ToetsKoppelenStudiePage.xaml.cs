/*
 * Xamarin.Forms page, excluded from code coverage, whose constructor only loads its XAML layout.
 */
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages
{
    [ExcludeFromCodeCoverage]
    public partial class ToetsKoppelenStudiePage : Xamarin.Forms.ContentPage
    {
      public ToetsKoppelenStudiePage()
      {
            // Builds the controls declared in this page's XAML.
            InitializeComponent();
      }
    }
}
