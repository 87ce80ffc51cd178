/*
 * NavigationService implements this by giving iOS content pages a bottom padding of 20.
 */
using Magister.UI.Views.Base;

namespace Magister.UI.Interfaces
{
    public interface INotchCompatibility
    {
        void SetLastSynchronizedPadding(CustomNavigationPage navigationPage);
    }
}
