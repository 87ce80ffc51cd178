using Magister.Api.Model;
using Plugin.Connectivity;
using Xamarin.Forms;

namespace Magister.UI.TemplateSelectors
{
    /// <summary>
    /// Picks TemplateA while the device reports a network connection and TemplateB otherwise,
    /// without looking at the item itself.
    /// </summary>
    public class AccountsTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TemplateA { set; get; }
        public DataTemplate TemplateB { set; get; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Connectivity is checked each time a template is chosen, so the result depends on the
            // connection at that moment.
            if (CrossConnectivity.Current.IsConnected)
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
