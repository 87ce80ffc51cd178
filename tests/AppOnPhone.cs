using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.Content;
using Magister.Host;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace Magister.Tests
{
    // The app as the host starts it: MainActivity on the stand-in device (fresh data folder), its lifecycle,
    // the main thread pumped by the test, the host's browser for the sign-in page; the test taps and types.
    public class AppOnPhone : IDisposable
    {
        public readonly Xamarin.Forms.Platform.Android.FormsAppCompatActivity Activity;
        public readonly Magister.Host.Browser Browser;
        private readonly SynchronizationContext previousContext = SynchronizationContext.Current;
        private readonly System.Reactive.Concurrency.IScheduler previousScheduler = ReactiveUI.RxApp.MainThreadScheduler;

        public readonly string Data;

        public AppOnPhone() : this(null, null) { }

        // The app started by `start` (default: the launcher) on the phone whose app data is `data` (default: a fresh phone).
        public AppOnPhone(Intent start, string data) : this(() => new Magister.Droid.MainActivity(), start, data) { }

        // The app of `activity` (its Android activity, e.g. the teacher app's) started as above.
        protected AppOnPhone(Func<Xamarin.Forms.Platform.Android.FormsAppCompatActivity> activity, Intent start, string data)
        {
            // A given folder lets a second instance restart on the accounts an earlier one stored.
            // Null gives a fresh temporary folder. The plugin and the Context both point here, so
            // the app reads and writes one folder.
            Data = data ??= Directory.CreateTempSubdirectory("magister-app").FullName;
            Plugins.PhoneState.AppDataDirectory = data;
            Context.DataDirectory = data;
            // Installed before the activity exists, so awaits and Rx main-thread work from the
            // start queue here. That work runs only when the test pumps. The replaced context and
            // scheduler are kept in fields and restored in Dispose.
            var mainThread = new MainThreadSynchronizationContext();
            SynchronizationContext.SetSynchronizationContext(mainThread);
            ReactiveUI.RxApp.MainThreadScheduler = new System.Reactive.Concurrency.SynchronizationContextScheduler(mainThread);
            Device.SetMainThread();
            // Reads the proxy properties Phone set, so the sign-in page comes from the same server
            // the app talks to.
            Browser = new Magister.Host.Browser(Java.Lang.JavaSystem.GetProperty("http.proxyHost") + ":" + Java.Lang.JavaSystem.GetProperty("http.proxyPort"));
            Activity = activity();
            Activity.Intent = start ?? new Intent("android.intent.action.MAIN");
            // The sign-in redirect reaches the running activity as a view intent carrying the URL.
            Browser.Redirected += url => Activity.PerformNewIntent(new Intent(Intent.ActionView) { DataString = url });
            // Create, start, resume in lifecycle order. Dispose runs pause and stop in reverse.
            Activity.PerformCreate(null);
            Activity.PerformStart();
            Activity.PerformResume();
        }

        /// <summary>
        /// The browser page while it is open, otherwise the app's rendered text. An open dialog
        /// follows on its own line, so WaitFor can match "[dialog]".
        /// </summary>
        public string Screen => Browser.IsOpen ? Browser.Screen() : ScreenText.RenderText(Application.Current)
            + (Acr.UserDialogs.UserDialogs.Current is object dialog ? Environment.NewLine + "[dialog] " + dialog : "");

        // Pumps the main thread until the screen shows `text` (a test fails with the screen it saw).
        public AppOnPhone WaitFor(string text, int seconds = 20)
        {
            var clock = Stopwatch.StartNew();
            while (!Screen.Contains(text))
            {
                // Checked before each pump, so a timeout fails with the last screen seen.
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "\"" + text + "\" did not appear; the screen shows:\n" + Screen);
                Device.PumpMainThread();
                Device.WaitForMainThreadWork(TimeSpan.FromMilliseconds(50));
            }
            return this;
        }

        // Pumps until the app has had nothing to do for a moment (its fetches have come back).
        public AppOnPhone Settle()
        {
            var clock = Stopwatch.StartNew();
            // Ends after 300 ms with no work queued, or after 10 seconds. It never fails, even
            // when work keeps coming.
            while (clock.Elapsed.TotalSeconds < 10 && Device.WaitForMainThreadWork(TimeSpan.FromMilliseconds(300)))
                Device.PumpMainThread();
            return this;
        }

        public AppOnPhone Tap(string text)
        {
            // A null result means the tap landed. Otherwise the returned text becomes the failure
            // message.
            Assert.Null(Browser.IsOpen ? Browser.Tap(text) : ScreenText.Tap(Application.Current, text));
            Device.PumpMainThread();
            return this;
        }

        public AppOnPhone Type(string field, string text)
        {
            // Nothing is pumped here. The typed text is handled at the next pump.
            Assert.Null(Browser.IsOpen ? Browser.Type(field, text) : ScreenText.Type(Application.Current, field, text));
            return this;
        }

        // A swipe over a list row (opens its context menu) or to the left/right (the next/previous page), as the host's swipe.
        public AppOnPhone Swipe(string where)
        {
            Assert.Null(Gestures.Swipe(Application.Current, where));
            Device.PumpMainThread();
            return this;
        }

        // A pull on the list on screen (its pull-to-refresh), as the host's refresh.
        public AppOnPhone Refresh()
        {
            Assert.Null(Gestures.Refresh(Application.Current));
            Device.PumpMainThread();
            return this;
        }

        // Adds the account of `user` (password = user name) from the welcome page and waits for the main menu.
        public AppOnPhone SignIn(string user)
        {
            WaitFor("Door naar Magister").Tap("Door naar Magister").WaitFor("Wachtwoord");
            Type("Gebruikersnaam", user).Type("Wachtwoord", user).Tap("Inloggen");
            return WaitFor("[menu]");
        }

        public AppOnPhone Open(string menuItem) => Tap("menu").WaitFor(menuItem).Tap(menuItem);

        public virtual void Dispose()
        {
            // The pump after stop runs lifecycle work while the test's context is still installed.
            // The previous context is restored only after it.
            Activity.PerformPause();
            Activity.PerformStop();
            Device.PumpMainThread();
            Browser.Dispose();
            ReactiveUI.RxApp.MainThreadScheduler = previousScheduler;
            SynchronizationContext.SetSynchronizationContext(previousContext);
        }
    }
}
