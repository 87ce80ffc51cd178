/*
 * Read-only pincode settings: three TimeSpan durations and an integer MaxAttempts.
 */
using System;

namespace DravaRel.ViewModels
{
    public interface IPincodeConfig
    {
        TimeSpan TimeTillPinRequired { get; }
        TimeSpan TimeTillPincodeWijzigenFlowCancelled { get; }
        TimeSpan TimeTillPinReset { get; }
        int MaxAttempts { get; }
    }
}
