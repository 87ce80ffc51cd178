// Stand-in for Xamarin.Firebase.Messaging (Firebase Cloud Messaging; an Android binding, not served): the service
// base the app's messaging service derives from and the message it receives. It also plays Firebase on the device:
// at the first start of a device (a data folder without a token) it makes the device's token, keeps it in that
// folder and hands it, once, to the app's service declared for com.google.firebase.MESSAGING_EVENT (OnNewToken);
// a message sent to the device goes to that service (OnMessageReceived). The host calls HandOutToken and Deliver.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;

namespace Firebase.Messaging
{
    public class RemoteMessage
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }
        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        private const string MessagingEvent = "com.google.firebase.MESSAGING_EVENT";

        public virtual void OnNewToken(string token) { }
        public virtual void OnMessageReceived(RemoteMessage message) { }

        // The device's token: made and handed to the app at its first start, read from the data folder after that.
        public static string HandOutToken()
        {
            var file = Path.Combine(Android.Content.Context.DataDirectory, "firebase-token");
            if (File.Exists(file))
                return File.ReadAllText(file);
            var token = Convert.ToBase64String(RandomNumberGenerator.GetBytes(48)).Replace('+', '-').Replace('/', '_');
            File.WriteAllText(file, token);
            Declared()?.OnNewToken(token);
            return token;
        }

        // A message for this device; false when the app declares no messaging service.
        public static bool Deliver(IDictionary<string, string> data)
        {
            var service = Declared();
            service?.OnMessageReceived(new RemoteMessage(data));
            return service != null;
        }

        // A new instance of the running app's service for the messaging event, as Android starts it for each event.
        private static FirebaseMessagingService Declared()
        {
            var app = Xamarin.Forms.Forms.Context?.GetType().Assembly; // the app that runs: the package of its activity
            var type = (app == null ? new Type[0] : Types(app))
                .FirstOrDefault(t => t.IsSubclassOf(typeof(FirebaseMessagingService)) && !t.IsAbstract
                    && t.GetCustomAttributes<Android.App.IntentFilterAttribute>(false).Any(f => f.Actions.Contains(MessagingEvent)));
            return type == null ? null : (FirebaseMessagingService)Activator.CreateInstance(type);
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try { return assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}
