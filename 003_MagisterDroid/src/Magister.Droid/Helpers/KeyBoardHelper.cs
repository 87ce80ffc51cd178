/*
 * Hides the Android soft keyboard for the IKeyBoardHelper dependency by telling the
 * InputMethodManager to close input for the window of the focused view.
 */
using Android.App;
using Android.Content;
using Android.Views.InputMethods;
using Magister.Core.Interfaces;
using Magister.Droid.Helpers;

[assembly: Xamarin.Forms.Dependency(typeof(KeyBoardHelper))]
namespace Magister.Droid.Helpers
{
    public class KeyBoardHelper : IKeyBoardHelper
    {
        public void HideKeyboard()
        {
            var activity = Xamarin.Forms.Forms.Context as Activity;
            var focusedView = activity?.CurrentFocus;
            // With no activity or no focused view there is no window token, so the method does
            // nothing.
            if (focusedView == null)
                return;

            var inputMethodManager = (InputMethodManager)activity.GetSystemService(Context.InputMethodService);
            inputMethodManager.HideSoftInputFromWindow(focusedView.WindowToken, HideSoftInputFlags.None);
        }
    }
}
