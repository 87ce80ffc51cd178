/*
 * Android side of the notification-center interface, registered with the Xamarin.Forms dependency
 * service. Releasing the delegate and playing a sound do nothing, the sound task completing at
 * once, and local notifications are always reported as usable.
 */
using System.Threading.Tasks;
using Android.Content;
using Android.Media;
using Magister.Core.Interfaces;
using Plugin.CurrentActivity;

[assembly: Xamarin.Forms.Dependency(typeof(Magister.Droid.Helpers.NotificationCenterHelper))]
namespace Magister.Droid.Helpers
{
    /// <summary>
    /// Wrapper for a class related to showing notifications.
    /// </summary>
    public class NotificationCenterHelper : INotificationCenterHelper
    {
        public void ReleaseCurrentDelegate()
        {

        }
        #region INotificationCenterHelper implementation

        public async Task PlayNotificationSound()
        {
            await Task.FromResult(0);
        }

        public bool CanUseLocalNotificationCenter()
        {
            return true;
        }

        #endregion
    }
}
