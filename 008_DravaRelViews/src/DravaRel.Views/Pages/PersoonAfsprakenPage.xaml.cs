/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time; it adds no logic
 * beyond loading that markup.
 */
using DravaRel.ViewModels.Extensions;
using DravaRel.Views.Converters;
using Prism.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DravaRel.Views.Pages {
    using DataTemplateSelectors;
    using Views.AfsprakenWidgets;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersoonAfsprakenPage : ContentPage
    {
        public PersoonAfsprakenPage()
        {
            // Builds the XAML-declared content; named elements stay null until this returns.
            InitializeComponent();
        }
    }
}
