/*
 * Declares a Xamarin.Forms list cell whose content comes from its paired XAML.
 */
using System.Diagnostics.CodeAnalysis;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Views.ToetsenWidgets
{
    [ExcludeFromCodeCoverage]
    public partial class ToetsResultaatView : ViewCell
    {
        public ToetsResultaatView()
        {
            // Loads the XAML layout; its named elements stay unset until this call runs.
            InitializeComponent();
        }
    }
}
