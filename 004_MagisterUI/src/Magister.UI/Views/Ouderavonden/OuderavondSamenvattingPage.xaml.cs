/*
 * A BasePage whose constructor only calls InitializeComponent, so its content comes entirely from
 * its XAML markup.
 */
using Magister.UI.Views.Base;

namespace Magister.UI.Views.Ouderavonden
{
    // Toont OuderavondSamenvattingView als pagina (Pages.OuderavondInschrijvingSamenvatting, OuderavondSamenvattingViewModel).
    public partial class OuderavondSamenvattingPage : BasePage
    {
        public OuderavondSamenvattingPage()
        {
            InitializeComponent();
        }
    }
}
