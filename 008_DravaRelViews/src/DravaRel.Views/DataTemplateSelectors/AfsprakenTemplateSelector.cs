/*
 * Template selector for the appointment list. Appointments of any type other than Roostervrij get
 * AfspraakTemplate. Roostervrij items and anything that is not an Afspraak, null included, get
 * GeenAfspraakTemplate.
 */
using DravaRel.Models.Entities.Agenda;
using Xamarin.Forms;

namespace DravaRel.Views.DataTemplateSelectors
{
    public class AfsprakenTemplateSelector : DataTemplateSelector
    {
        public DataTemplate AfspraakTemplate { get; set; }

        public DataTemplate GeenAfspraakTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
            item is Afspraak afspraak && afspraak.Type != AfspraakType.Roostervrij ? AfspraakTemplate : GeenAfspraakTemplate;
    }
}
