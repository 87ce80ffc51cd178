/*
 * Contract with two observable reads: CijferTeksten for a Kolom, and the Les items within a
 * Period.
 */
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Utils;
using System;
using System.Collections.Generic;

namespace DravaRel.Models.Repos
{
    public interface ICijfersRepo
    {
        IObservable<CijferTeksten> GetCijferTeksten(Kolom kolom, bool forceRefresh = false);

        IObservable<IEnumerable<Les>> GetLessen(Period period, bool forceRefresh = false);
    }
}
