/*
 * Observable reads of a Mededeling list and of a single Mededeling for a Medewerker, plus an
 * update emitting Unit; only the list read gives forceRefresh a default.
 */
using DravaRel.Models.Entities.Mededelingen;
using DravaRel.Models.Entities.Personen;
using System;
using System.Collections.Generic;
using System.Reactive;

namespace DravaRel.Models.Repos
{
    public interface IMededelingenRepo
    {
        IObservable<IList<Mededeling>> GetMededelingenAsync(Medewerker medewerker, bool forceRefresh = false);

        IObservable<Mededeling> GetMededelingAsync(Medewerker medewerker, Mededeling mededeling, bool forceRefresh);

        IObservable<Unit> UpdateMededeling(Medewerker medewerker, Mededeling mededeling);
    }
}
