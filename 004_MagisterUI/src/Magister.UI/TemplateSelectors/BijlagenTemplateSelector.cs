using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Api.Model.Base;
using Xamarin.Forms;

namespace Magister.UI.TemplateSelectors
{
    /// <summary>
    /// Shows attachment items whose BronSoort is Bijlage with DefaultTemplate and every other
    /// source kind with NotDownloadableTemplate.
    /// </summary>
    public class BijlagenTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DefaultTemplate { set; get; }
        public DataTemplate NotDownloadableTemplate { set; get; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            BaseBijlageExtension bijlage = (BaseBijlageExtension) item;

            // Only the exact value BronSoort.Bijlage leads to DefaultTemplate. Any other value
            // falls to NotDownloadableTemplate.
            return bijlage.BronSoort == BronSoort.Bijlage ? DefaultTemplate : NotDownloadableTemplate;
        }
    }
}
