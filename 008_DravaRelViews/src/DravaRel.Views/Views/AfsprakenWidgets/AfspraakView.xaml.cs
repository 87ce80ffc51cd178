using DravaRel.Models.Entities.Agenda;

using DravaRel.ViewModels.Extensions;

using Xamarin.Forms;

namespace DravaRel.Views.Views.AfsprakenWidgets
{
    /// <summary>
    /// De view van een afspraak
    /// </summary>
    public partial class AfspraakView : Grid
    {

        /// <summary>
        /// Maakt een nieuw object aan van <see cref="AfspraakView"/>
        /// </summary>
        public AfspraakView()
        {
            // Builds the layout from the XAML file; named child elements stay null until it runs.
            InitializeComponent();
        }
    }
}
