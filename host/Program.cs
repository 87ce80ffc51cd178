// The host: plays Android's part for the app and no more. It sets the stand-in device's settings, creates
// MainActivity, drives its lifecycle, pumps the main thread, prints the screen (as text) when it changes and
// turns typed commands into taps, typing, back presses, dialog answers, app links and push messages.
// It also plays the device's browser for the sign-in page (see Browser below).
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Magister.Host
{
    public static class Program
    {
        private const string Help = "commands: screen | tap <text> | type <field> <text> | select <item> | swipe <row> | swipe left | swipe right | refresh | scroll | pick <path> | back | answer <button or text> | link <url> | push <json> | receive <json> | quit";

        public static int Main(string[] args)
        {
            var server = Option(args, "--server") ?? "127.0.0.1:5080";
            var data = Option(args, "--data") ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".magister-host");
            // The value is split at the last colon. A value without a colon makes Substring(0, -1)
            // throw.
            var separator = server.LastIndexOf(':');
            Java.Lang.JavaSystem.SetProperty("http.proxyHost", server.Substring(0, separator));
            Java.Lang.JavaSystem.SetProperty("http.proxyPort", server.Substring(separator + 1));
            // Creates the folder if it is absent, before anything writes there; an existing folder
            // is left as it is.
            System.IO.Directory.CreateDirectory(data);
            Plugins.PhoneState.AppDataDirectory = data;
            Context.DataDirectory = data;

            // Set before the activity exists, so that awaits and ReactiveUI's main-thread work
            // post to this context.
            var mainThread = new MainThreadSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(mainThread);
            ReactiveUI.RxApp.MainThreadScheduler = new System.Reactive.Concurrency.SynchronizationContextScheduler(mainThread);
            Device.SetMainThread();
            var browser = new Browser(server);
            // --app docent: the teacher app (DravaRel) instead of the Magister app
            var activity = Option(args, "--app") == "docent" ? new DravaRel.Droid.MainActivity() : (FormsAppCompatActivity)new Magister.Droid.MainActivity();
            // --push <json>: started by tapping a push notification (the launch intent has its extras)
            var push = Option(args, "--push");
            activity.Intent = push != null ? PushIntent(push) : new Intent("android.intent.action.MAIN");
            // The sign-in page's redirect reaches the app as a view intent, the same way an app
            // link would.
            browser.Redirected += url => activity.PerformNewIntent(new Intent(Intent.ActionView) { DataString = url });
            OtherApps.Show(Console.WriteLine);

            // Create, start and resume follow Android's order. Run logs an exception instead of
            // ending the host.
            Run(() => { activity.PerformCreate(null); activity.PerformStart(); activity.PerformResume(); });
            Run(() => Firebase.Messaging.FirebaseMessagingService.HandOutToken());
            Console.WriteLine(Help);

            var input = new BlockingCollection<string>();
            // Stdin is read on its own thread so the loop keeps pumping. The thread is a
            // background thread, so it never keeps the process alive. At end of input,
            // CompleteAdding lets the loop stop.
            new Thread(() => { string line; while ((line = Console.ReadLine()) != null) input.Add(line); input.CompleteAdding(); }) { IsBackground = true }.Start();
            string shown = null;
            while (true)
            {
                // Pump first so the printed screen reflects work queued by the last command.
                Run(() => Device.PumpMainThread());
                var screen = browser.IsOpen ? browser.Screen() : Screen();
                // The screen is printed only when it changes; the "screen" command clears shown to
                // force a reprint.
                if (screen != shown)
                {
                    Console.WriteLine("----");
                    Console.WriteLine(screen);
                    shown = screen;
                }
                // Waits at most 50 ms, so the main thread is still pumped while nothing is typed.
                if (!input.TryTake(out var command, 50))
                {
                    if (input.IsCompleted) break;
                    continue;
                }
                // "type Zoek abc def" gives verb "type" and rest "Zoek abc def". An empty line
                // falls through to the help text.
                var verb = command.Trim().Split(' ')[0];
                var rest = command.Trim().Substring(verb.Length).Trim();
                if (verb == "quit") break;
                string result = null;
                Run(() => result = Execute(activity, browser, verb, rest, ref shown));
                if (result != null) Console.WriteLine(result);
            }
            // Pause, then stop, then pump once more so work they queue still runs.
            Run(() => { activity.PerformPause(); activity.PerformStop(); Device.PumpMainThread(); });
            return 0;
        }

        private static string Execute(FormsAppCompatActivity activity, Browser browser, string verb, string rest, ref string shown)
        {
            var app = Application.Current;
            var dialog = Acr.UserDialogs.UserDialogs.Current;
            switch (verb)
            {
                case "screen":
                    shown = null;
                    return null;
                case "tap":
                    // A delivered notification with that title or text takes the tap before the
                    // browser, a dialog and the screen.
                    if (Plugin.Toasts.ToastNotification.Answer(Plugin.Toasts.NotificationAction.Clicked, n => n.Title == rest || n.Description == rest)) return null;
                    if (browser.IsOpen) return browser.Tap(rest);
                    // While a dialog is open, taps go to it and not to the page under it.
                    if (dialog != null) return Acr.UserDialogs.UserDialogs.Answer(rest) ? null : "the dialog has no button \"" + rest + "\"";
                    return ScreenText.Tap(app, rest);
                case "answer":
                    return Acr.UserDialogs.UserDialogs.Answer(rest) ? null : dialog == null ? "no dialog is open" : "the dialog has no answer \"" + rest + "\"";
                case "type":
                    var field = rest.Split(' ')[0];
                    var text = rest.Substring(field.Length).Trim();
                    if (browser.IsOpen) return browser.Type(field, text);
                    // A dialog receives the whole rest, including the field word.
                    if (dialog != null) return Acr.UserDialogs.UserDialogs.Answer(rest) ? null : "no field \"" + field + "\"";
                    return ScreenText.Type(app, field, text);
                case "select":
                    return ScreenText.Select(app, rest);
                case "swipe":
                    return Gestures.Swipe(app, rest);
                case "refresh":
                    return Gestures.Refresh(app);
                case "scroll":
                    return Gestures.Scroll(app);
                case "pick":
                    if (!System.IO.File.Exists(rest)) return "no file \"" + rest + "\"";
                    Plugins.PhoneState.AddFileToPick(System.IO.Path.GetFullPath(rest));
                    return null;
                case "back":
                    if (browser.IsOpen) { browser.Close(); return null; }
                    if (dialog != null) { Acr.UserDialogs.UserDialogs.Dismiss(); return null; }
                    // When there is nothing to go back to, the task moves to the background.
                    if (!ScreenText.Back(app)) activity.MoveTaskToBack(true);
                    return null;
                case "link":
                    activity.PerformNewIntent(new Intent(Intent.ActionView) { DataString = rest });
                    return null;
                case "push":
                    activity.PerformNewIntent(PushIntent(rest));
                    return null;
                case "receive":
                    // Top-level JSON properties become string values; a nested object becomes its
                    // JSON text.
                    var message = Newtonsoft.Json.Linq.JObject.Parse(rest).Properties().ToDictionary(p => p.Name, p => p.Value.ToString());
                    return Firebase.Messaging.FirebaseMessagingService.Deliver(message) ? null : "the app has no messaging service";
                default:
                    return Help;
            }
        }

        // The intent of a tapped push notification: the message's data as its extras.
        public static Intent PushIntent(string json)
        {
            var intent = new Intent("com.google.firebase.MESSAGING_EVENT");
            foreach (var pair in Newtonsoft.Json.Linq.JObject.Parse(json).Properties())
                intent.PutExtra(pair.Name, pair.Value.ToString());
            return intent;
        }

        private static string Screen()
        {
            // Notifications and an open dialog are added after the page text, so they appear in
            // each print.
            var lines = Application.Current == null ? new[] { "(no application)" } : ScreenText.Render(Application.Current).ToArray();
            lines = lines.Concat(Plugin.Toasts.ToastNotification.Delivered.Select(n => "[notification] " + n.Title + ": " + n.Description)).ToArray();
            var dialog = Acr.UserDialogs.UserDialogs.Current;
            return string.Join(Environment.NewLine, dialog == null ? lines : lines.Append("[dialog] " + dialog));
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
        }

        private static string Option(string[] args, string name)
        {
            var i = Array.IndexOf(args, name);
            // A flag given last, without a value, counts as absent.
            return i >= 0 && i + 1 < args.Length ? args[i + 1] : null;
        }
    }
}
