// Stand-in for Plugin.Messaging (Xam.Plugins.Messaging; not served): a phone call records the dialled number in
// Plugins.PhoneState.DialledNumbers (event NumberDialled).
using System;
using Plugins;

namespace Plugin.Messaging
{
    public interface IPhoneCallTask
    {
        bool CanMakePhoneCall { get; }
        void MakePhoneCall(string number, string name = null);
    }

    public interface IMessaging
    {
        IPhoneCallTask PhoneDialer { get; }
    }

    public class PhoneSettings
    {
        public bool AutoDial { get; set; }
    }

    public class MessagingSettings
    {
        public PhoneSettings Phone { get; } = new PhoneSettings();
    }

    public static class CrossMessaging
    {
        private static readonly MessagingSettings settings = new MessagingSettings();

        public static IMessaging Current { get; } = new StandInMessaging();

        public static MessagingSettings Settings(this IMessaging messaging) => settings;

        private sealed class StandInMessaging : IMessaging
        {
            public IPhoneCallTask PhoneDialer { get; } = new StandInPhoneCallTask();
        }

        private sealed class StandInPhoneCallTask : IPhoneCallTask
        {
            public bool CanMakePhoneCall => true;

            /// <summary>
            /// The name and the AutoDial setting are ignored; the number is only recorded, and
            /// CanMakePhoneCall is always true.
            /// </summary>
            public void MakePhoneCall(string number, string name = null)
            {
                if (string.IsNullOrWhiteSpace(number))
                    throw new ArgumentNullException(nameof(number));
                PhoneState.RecordDial(number);
            }
        }
    }
}
