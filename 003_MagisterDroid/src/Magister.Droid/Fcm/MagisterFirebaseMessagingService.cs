using System.Collections.Generic;
using Android.App;
using Firebase.Messaging;
using Xamarin.Forms;
using App = Magister.UI.App;

namespace Magister.Droid.Fcm
{
    /// <summary>
    /// Receives the Firebase Cloud Messaging events. A new token is handed to the app, which registers it at the school's server for the active account.
    /// A message that arrives while the app is in front is handled by the app (its local notification or dialog); one that arrives while the app is
    /// in the background is shown by Android in the notification tray, and tapping it opens MainActivity with the message's data (OnNewIntent).
    /// </summary>
    [Service(Exported = false)]
    [IntentFilter(new[] { Constants.INTENT_FROM_FCM_MESSAGING })]
    public class MagisterFirebaseMessagingService : FirebaseMessagingService
    {
        private App App => (App)Xamarin.Forms.Application.Current;

        public override void OnNewToken(string token)
        {
            Device.BeginInvokeOnMainThread(async () => await App.SavePnsHandle(token));
        }

        public override void OnMessageReceived(RemoteMessage message)
        {
            if (!MainActivity.IsInForeGround)
                return;

            var data = new Dictionary<string, string>(message.Data);
            Device.BeginInvokeOnMainThread(async () => await App.HandleReceivedRemoteNotification(data, true));
        }
    }
}
