using System;
using DravaRel.ViewModels.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;

namespace DravaRel.Android.Shared
{
    public class ActivityService : IActivityService
    {
        private readonly WeakReference<IActivityService> activity;

        public ActivityService(IActivityService activity)
        {
            this.activity = new WeakReference<IActivityService>(activity
                ?? throw new ArgumentNullException(nameof(activity)));
        }

        public void AdjustSoftInputMode(WindowSoftInputModeAdjust softInputMode)
        {
            if (activity.TryGetTarget(out var target))
                target.AdjustSoftInputMode(softInputMode);
        }

        public void MoveToBack()
        {
            if (activity.TryGetTarget(out var target))
                target.MoveToBack();
        }

        public void SetStatusBarColor(Color color)
        {
            if (activity.TryGetTarget(out var target))
                target.SetStatusBarColor(color);
        }
    }
}
