/*
 * Fixed PIN code settings: PIN required after 120 seconds away, 30-second flow-cancel and reset
 * times, three attempts.
 */
using System;

namespace DravaRel.ViewModels
{
    public class PincodeConfig : IPincodeConfig
    {
        public TimeSpan TimeTillPinRequired { get; } = TimeSpan.FromSeconds(120);
        public TimeSpan TimeTillPincodeWijzigenFlowCancelled { get; } = TimeSpan.FromSeconds(30);
        public TimeSpan TimeTillPinReset { get; } = TimeSpan.FromSeconds(30);
        public int MaxAttempts { get; } = 3;
    }
}
