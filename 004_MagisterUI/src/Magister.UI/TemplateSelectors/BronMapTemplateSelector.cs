using Magister.Api.Model;
using Xamarin.Forms;

namespace Magister.UI.TemplateSelectors
{
    /// <summary>
    /// Shows folder items (IsMap true) with TemplateA and all other sources with TemplateB.
    /// </summary>
    public class BronMapTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TemplateA { get; set; }
        public DataTemplate TemplateB { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws for items that are not Bron.
            return ((Bron) item).IsMap == false ? TemplateB : TemplateA;
        }
    }
}
