/*
 * Template selector for person lists. Medewerker items get MedewerkerTemplate, and every other
 * item, null included, falls through to LeerlingTemplate.
 */
using DravaRel.Models.Entities.Personen;
using Xamarin.Forms;

namespace DravaRel.Views.DataTemplateSelectors
{
    public class PersoonTemplateSelector : DataTemplateSelector
    {
        public DataTemplate MedewerkerTemplate { get; set; }

        public DataTemplate LeerlingTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container) =>
            item is Medewerker ? MedewerkerTemplate : LeerlingTemplate;
    }
}
