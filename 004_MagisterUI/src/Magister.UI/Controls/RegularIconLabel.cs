/*
 * Label that starts with the regular icon font from Icons. TouchColor is only a bindable value and
 * this class does not read it.
 */
using Magister.UI.Extension;
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class RegularIconLabel : Label
    {
        public static readonly BindableProperty TouchColorProperty =
            BindableProperty.Create(nameof(TouchColor), typeof(Color), typeof(RegularIconLabel), Color.Default);

        public RegularIconLabel()
        {
            FontFamily = Icons.RegularFont;
        }

        public Color TouchColor
        {
            get => (Color) GetValue(TouchColorProperty);
            set => SetValue(TouchColorProperty, value);
        }
    }
}
