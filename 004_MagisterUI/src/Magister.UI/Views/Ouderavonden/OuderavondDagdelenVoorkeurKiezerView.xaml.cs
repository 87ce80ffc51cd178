/*
 * Page whose XAML bindings read from the view model supplied by the locator, assigned before the
 * layout is built.
 */
using Magister.Core;
using Magister.UI.Extension;
using Magister.UI.Views.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DravaRel.ViewModels;

namespace Magister.UI.Views.Ouderavonden
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OuderavondDagdelenVoorkeurKiezerView : BasePage
    {
        public OuderavondDagdelenVoorkeurKiezerView()
        {
            // Assigned before InitializeComponent, so bindings declared in the XAML find this view
            // model when they are created instead of updating afterwards.
            BindingContext = ViewModelLocator.DagdeelVoorkeurKiezerViewModel;

            InitializeComponent();
        }
    }
}
