// Stand-in for Microsoft.AppCenter (+ Analytics, Crashes; not served): Start and the tracked events/errors are
// kept in memory (AppCenter.Started, Analytics.Events, Crashes.Errors); nothing is sent anywhere.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static bool Started { get; private set; }
        public static IReadOnlyList<Type> Services { get; private set; } = new Type[0];

        public static void Start(string appSecret, params Type[] services)
        {
            Started = true;
            Services = services?.ToArray() ?? new Type[0];
        }
    }
}

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
        private static readonly List<(string Name, IDictionary<string, string> Properties)> events = new List<(string, IDictionary<string, string>)>();

        public static IReadOnlyList<(string Name, IDictionary<string, string> Properties)> Events { get { lock (events) return events.ToArray(); } }

        /// <summary>
        /// Events are recorded even if AppCenter.Start was never called, whereas the real SDK
        /// ignores tracking before Start.
        /// </summary>
        public static void TrackEvent(string name, IDictionary<string, string> properties = null)
        {
            lock (events)
                events.Add((name, properties));
        }
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
        private static readonly List<(Exception Exception, IDictionary<string, string> Properties)> errors = new List<(Exception, IDictionary<string, string>)>();

        public static IReadOnlyList<(Exception Exception, IDictionary<string, string> Properties)> Errors { get { lock (errors) return errors.ToArray(); } }

        public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
        {
            lock (errors)
                errors.Add((exception, properties));
        }
    }
}
