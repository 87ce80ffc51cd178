/*
 * Turns a sick-report day choice into a one-day Period that starts at midnight of the given date
 * or of the day after.
 */
using System;
using Magister.Api.EventArgs;
using DravaRel.Utils;

namespace Magister.Core.Enum
{
    public static class ZiekMeldenDagExt
    {
        public static Period ToPeriod(this ZiekMeldenDag dag, DateTime dateTime)
        {
            switch (dag)
            {
                case ZiekMeldenDag.Vandaag:
                    // A dateTime at 14:30 gives a period from that day's midnight to the next
                    // midnight; the time of day is dropped.
                    return new Period(dateTime.Date, dateTime.Date.AddDays(1));
                case ZiekMeldenDag.Morgen:
                    return new Period(dateTime.Date.AddDays(1), dateTime.Date.AddDays(2));
                // Any other value gives null, so callers must handle a missing period.
                default:
                    return null;
            }
        }
    }
}
