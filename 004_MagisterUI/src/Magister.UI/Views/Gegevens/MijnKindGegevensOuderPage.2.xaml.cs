using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
    public partial class MijnKindGegevensOuderPage : BasePage, IMagisterPage
    {
    }
}
