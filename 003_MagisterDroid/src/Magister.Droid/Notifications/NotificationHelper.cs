using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Magister.Core.Enums;

namespace Magister.Droid.Notifications
{
    public static class NotificationHelper
    {
        public static Dictionary<string, string> ToDictionary(Intent intent)
        {
            var extras = intent?.Extras;
            if (extras == null || !extras.KeySet().Any())
                return null;

            return extras.KeySet().ToDictionary(key => key, key => extras.Get(key)?.ToString());
        }

        public static void CreateNotificationChannels()
        {
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            notificationManager.CreateNotificationChannel(new NotificationChannel(PushNotificationType.Algemeen.ToString(), "Algemeen", NotificationImportance.Default));
            notificationManager.CreateNotificationChannel(new NotificationChannel(PushNotificationType.Cijfer.ToString(), "Cijfers", NotificationImportance.Default));
            notificationManager.CreateNotificationChannel(new NotificationChannel(PushNotificationType.Bericht.ToString(), "Berichten", NotificationImportance.Default));
        }
    }
}
