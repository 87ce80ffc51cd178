using Magister.Api.Model;
using Magister.Core.ViewModels;
using Magister.UI.Views.Agenda;
using Xamarin.Forms;

namespace Magister.UI.TemplateSelectors
{
    /// <summary>
    /// Chooses the appointment template for a day that has data and NoDataTemplate for a day marked
    /// NoData.
    /// </summary>
    public class AgendaTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AfspraakViewDataTemplate { set; get; }
        public DataTemplate NoDataTemplate { set; get; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Hard cast: an item of another type throws InvalidCastException, and a null item
            // throws at the NoData read.
            var agendaRecord = (AfsprakenDagViewModel) item;

            // NoData false gives AfspraakViewDataTemplate, and true gives NoDataTemplate.
            return agendaRecord.NoData == false ? AfspraakViewDataTemplate : NoDataTemplate;
        }
    }
}
