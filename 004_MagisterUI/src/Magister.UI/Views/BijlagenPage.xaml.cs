using Magister.UI.Views.Base;

namespace Magister.UI.Views
{
    // De bijlagen van een item of van een map (Pages.Bijlagen, Pages.BijlagenPage; BijlagenViewModel).
    public partial class BijlagenPage : BasePage
    {
        /// <summary>
        /// Only loads the XAML; this constructor assigns no BindingContext.
        /// </summary>
        public BijlagenPage()
        {
            InitializeComponent();
        }
    }
}
