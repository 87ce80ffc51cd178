/*
 * Label that starts with the solid icon font from Icons.
 */
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class SolidIconLabel : Label
    {
        public SolidIconLabel()
        {
            FontFamily = Icons.SolidFont;
        }
    }
}
