/*
 * List view subclass with an empty constructor and no added members.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class FullWidthLineListView : ListView
    {
        public FullWidthLineListView()
        {
        }
    }
}
