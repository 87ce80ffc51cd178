using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
    // De studiewijzers van de vakken van een afspraak (Pages.AfspraakStudiewijzer, AfspraakStudiewijzersViewModel).
    public partial class AfspraakStudiewijzersPage : BasePage
    {
        /// <summary>
        /// Only loads the XAML; this constructor assigns no BindingContext.
        /// </summary>
        public AfspraakStudiewijzersPage()
        {
            InitializeComponent();
        }
    }
}
