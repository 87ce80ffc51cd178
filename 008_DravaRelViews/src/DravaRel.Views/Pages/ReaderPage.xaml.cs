/*
 * A XAML-compiled page deriving from ModalContentPage, whose constructor only builds the page from
 * its paired markup.
 */
#pragma warning disable RECS0108 // Warns about static fields in generic types
namespace DravaRel.Views.Pages
{
    using DravaRel.ViewModels;
    using DravaRel.ViewModels.Extensions;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReaderPage : ModalContentPage
    {
        public ReaderPage()
        {
            // Loads the compiled XAML; until this runs, the page has no content and its named
            // elements are unset.
            InitializeComponent();
        }
    }
}
