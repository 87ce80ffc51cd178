/*
 * A NavigationPage subclass that adds nothing; both constructors forward to the base class.
 */
using Xamarin.Forms;

namespace DravaRel.Views.Controls
{
    public class CustomNavigationPage : NavigationPage
    {
        public CustomNavigationPage()
        {
        }

        public CustomNavigationPage(Page root) : base(root)
        {
        }
    }
}
