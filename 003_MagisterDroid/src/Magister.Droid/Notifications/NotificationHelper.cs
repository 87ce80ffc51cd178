/*
 * Android push notification helpers: one turns a launch or tap Intent's extras into the string
 * dictionary the App handles, and the other registers the notification channels.
 */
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
        /// <summary>
        /// Returns null when the intent, its extras or the key set is empty. Each extra becomes its
        /// ToString text, and null values stay null.
        /// </summary>
        public static Dictionary<string, string> ToDictionary(Intent intent)
        {
            var extras = intent?.Extras;
            if (extras == null || !extras.KeySet().Any())
                return null;

            var data = extras.KeySet().ToDictionary(key => key, key => extras.Get(key)?.ToString());

            // a push message's data (it names its type): the App knows it by the PAYLOAD key (on a cold start it switches to the message's user)
            if (data.ContainsKey(PushNotificationPropertyName.Type.ToString()))
                data[PushNotificationPropertyName.PAYLOAD.ToString()] = Newtonsoft.Json.JsonConvert.SerializeObject(data);

            return data;
        }

        public static void CreateNotificationChannels()
        {
            // Notification channels exist only from Android 8.0 (API 26), so on older versions
            // this returns without doing anything.
            if (Build.VERSION.SdkInt < BuildVersionCodes.O)
                return;

            var notificationManager = (NotificationManager)Application.Context.GetSystemService(Context.NotificationService);
            // Each channel id is a PushNotificationType name; the second argument is the name
            // shown to the user in the system settings.
            notificationManager.CreateNotificationChannel(new NotificationChannel(PushNotificationType.Algemeen.ToString(), "Algemeen", NotificationImportance.Default));
            notificationManager.CreateNotificationChannel(new NotificationChannel(PushNotificationType.Cijfer.ToString(), "Cijfers", NotificationImportance.Default));
            notificationManager.CreateNotificationChannel(new NotificationChannel(PushNotificationType.Bericht.ToString(), "Berichten", NotificationImportance.Default));
        }
    }
}
