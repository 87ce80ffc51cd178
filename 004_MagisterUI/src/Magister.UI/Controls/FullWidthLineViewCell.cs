/*
 * View cell subclass with an empty constructor and no added members.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class FullWidthLineViewCell : ViewCell
    {
        public FullWidthLineViewCell()
        {
        }
    }
}
