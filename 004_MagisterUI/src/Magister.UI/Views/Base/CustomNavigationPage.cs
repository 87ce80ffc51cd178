/*
 * Navigation page that applies the notch padding to itself when built and, after each pop, calls
 * Popped on the removed page if it implements ICleanUpPage.
 */
using Magister.UI.Interfaces;
using Xamarin.Forms;

namespace Magister.UI.Views.Base
{
    public class CustomNavigationPage : NavigationPage
    {

        public CustomNavigationPage(Page page, INotchCompatibility notchCompatibility) : base(page)
        {
            Popped += Handle_Popped;
            notchCompatibility.SetLastSynchronizedPadding(this);
        }

        private void Handle_Popped(object sender, NavigationEventArgs e)
        {
            (e.Page as ICleanUpPage)?.Popped();
        }
    }
}
