/*
 * Forwards activity calls to an IActivityService held only through a weak reference, so shared
 * code that keeps this object does not keep the activity alive.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace DravaRel.ViewModels.Services
{
    public class ActivityService : IActivityService
    {
        private readonly WeakReference<IActivityService> activity;

        public ActivityService(IActivityService activity)
        {
            // A null activity is rejected at construction with ArgumentNullException.
            this.activity = new WeakReference<IActivityService>(activity ?? throw new ArgumentNullException(nameof(activity)));
        }

        public void AdjustSoftInputMode(WindowSoftInputModeAdjust softInputMode) =>
            WithActivity(a => a.AdjustSoftInputMode(softInputMode));

        public void MoveToBack() => WithActivity(a => a.MoveToBack());

        public void SetStatusBarColor(Color color) => WithActivity(a => a.SetStatusBarColor(color));

        private void WithActivity(Action<IActivityService> action)
        {
            // Once the target has been collected, every call silently does nothing.
            if (activity.TryGetTarget(out var target))
            {
                action(target);
            }
        }
    }
}
