/*
 * Code-behind for a ModalContentPage whose XAML is compiled at build time; all layout and bindings
 * live in that markup, not here.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Prism.Behaviors;
using DravaRel.ViewModels;
using DravaRel.ViewModels.Extensions;
using DravaRel.Views.Controls;
using DravaRel.Views.Localization;
using DravaRel.Views.Templates;
using DravaRel.Views.Converters;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Entities.Agenda;
using Prism.Mvvm;

namespace DravaRel.Views.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VerantwoordingRegistratiePage : ModalContentPage
	{
        public VerantwoordingRegistratiePage()
        {
            // This builds the page's elements from its XAML, so it must run before any code uses
            // them.
            InitializeComponent();

        }
    }
}
