// Stand-in for Plugin.Vibrate (not served): a vibration is only counted (Plugins.PhoneState.Vibrations).
using System;
using Plugins;

namespace Plugin.Vibrate.Abstractions
{
    public interface IVibrate
    {
        void Vibration(TimeSpan? duration = null);
    }
}

namespace Plugin.Vibrate
{
    using Plugin.Vibrate.Abstractions;

    public static class CrossVibrate
    {
        public static IVibrate Current { get; } = new CountingVibrate();

        private sealed class CountingVibrate : IVibrate
        {
            /// <summary>
            /// Only counts the call and ignores the duration; the real plugin vibrates the device.
            /// </summary>
            public void Vibration(TimeSpan? duration = null) => PhoneState.RecordVibration();
        }
    }
}
