using Magister.Api.Model;
using Xamarin.Forms;

namespace Magister.UI.TemplateSelectors
{
    /// <summary>
    /// Selects a template for a message item based on whether the item is selectable.
    /// </summary>
    public class BerichtenTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TemplateA { set; get; }
        public DataTemplate TemplateB { set; get; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // The cast throws for items that are not Bericht. IsSelectable false gives TemplateA,
            // and true gives TemplateB.
            if (((Bericht) item).IsSelectable == false)
            {
                return TemplateA;
            }
            else
            {
                return TemplateB;
            }
        }
    }
}
