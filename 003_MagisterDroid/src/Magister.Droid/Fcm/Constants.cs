namespace Magister.Droid.Fcm
{
    /// <summary>
    /// Constants. This project uses some constants provided by Android, but for clarity it gives these constans another name.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Android permission required to receive messages. The constant is used to verify that other senders can't register against this app (because Google uses a different permission for that)
        /// http://developer.android.com/guide/topics/ui/notifiers/notifications.html
        /// </summary>
        public const string PERMISSION_FCM_INTENTS = @"com.google.android.c2dm.permission.SEND";

        /// <summary>
        /// Android intent sent by Android to handle the incoming Firebase Cloud Messages
        /// https://developer.android.com/reference/android/content/Intent.html
        /// </summary>
        public const string INTENT_FROM_FCM_MESSAGE = @"com.google.android.c2dm.intent.RECEIVE";

		/// <summary>
		/// Action name Firebase uses to deliver incoming messages to a messaging service declared
		/// for it in the manifest.
		/// </summary>
		public const string INTENT_FROM_FCM_MESSAGING = @"com.google.firebase.MESSAGING_EVENT";

		/// <summary>
		/// Action name Firebase uses to notify an instance ID service, for example when the
		/// registration token changes.
		/// </summary>
		public const string INTENT_FROM_FCM_INSTANCE_ID = @"com.google.firebase.INSTANCE_ID_EVENT";
		
		/// <summary>
        /// Android intent sent by Firebase Cloud Messaging containing the registration (and error) info. 
        /// </summary>
		public const string INTENT_FROM_FCM_REGISTRATION_CALLBACK = @"com.google.android.c2dm.intent.REGISTRATION";

    }
}
