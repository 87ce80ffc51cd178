/*
 * Gives a list cell a bindable color property, transparent unless a binding, style or setter
 * assigns one.
 */
using Xamarin.Forms;

namespace Magister.UI.Controls
{
    public class CustomSelectedColorViewCell : ViewCell
    {
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create("BackgroundColor", typeof(Color), typeof(CustomSelectedColorViewCell), Color.Transparent);

        public Color BackgroundColor
        {
            // Reads through the bindable store, so values set by bindings or styles show here.
            get { return (Color)GetValue(BackgroundColorProperty); }
            set { SetValue(BackgroundColorProperty, value); }
        }
    }
}
