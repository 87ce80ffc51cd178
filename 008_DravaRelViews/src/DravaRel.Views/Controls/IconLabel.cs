/*
 * Label whose font family is fixed by the constructor argument.
 */
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class IconLabel : Label
    {
        public IconLabel(string fontFamily)
        {
            FontFamily = fontFamily;
        }
    }
}
