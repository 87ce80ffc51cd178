/*
 * Abstracts window calls: the Android soft-input adjust mode, moving the app to the back, and the
 * status bar color.
 */
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace DravaRel.ViewModels.Services
{
    public interface IActivityService
    {
        void AdjustSoftInputMode(WindowSoftInputModeAdjust softInputMode);

        void MoveToBack();

        void SetStatusBarColor(Color color);
    }
}
