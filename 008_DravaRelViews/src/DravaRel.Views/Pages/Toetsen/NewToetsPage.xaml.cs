/*
 * Modal page excluded from coverage; its constructor only builds the XAML-declared layout.
 */
using System.Diagnostics.CodeAnalysis;

namespace DravaRel.Views.Pages
{
    [ExcludeFromCodeCoverage]
    public partial class NewToetsPage : ModalContentPage
    {
        public NewToetsPage ()
        {
            // Without this call the page's XAML controls are never created.
            InitializeComponent ();
        }
    }
}
