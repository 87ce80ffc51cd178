/*
 * Declares grade operations: one extends a Kolom in place and signals completion, the other emits
 * the Les items for a period.
 */
using DravaRel.Models.Entities.Cijfers;
using System;
using System.Collections.Generic;
using System.Reactive;

namespace DravaRel.Models.Providers
{
    public interface ICijfers
    {
        IObservable<Unit> ExtendKolomWithCijferTeksten(Kolom kolom, bool forceRefresh = false);

        IObservable<IEnumerable<Les>> GetLessen(Utils.Period period, bool forceRefresh);
    }
}
