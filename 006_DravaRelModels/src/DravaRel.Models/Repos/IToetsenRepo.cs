/*
 * Observable contract for Toets data and the records around it: Koppeling, ToetsDeelnemer,
 * Periode, Kolom and GerelateerdeToets lists. Most operations take a Lesperiode. Writes emit Unit,
 * a Toets, or for UpdateBeoordeling a Cijfer paired with an AlleCijferkolommen list.
 */
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Entities.Schoolstructuur;
using System;
using System.Collections.Generic;
using System.Reactive;

namespace DravaRel.Models.Repos
{
    public interface IToetsenRepo
    {
        IObservable<IList<Toets>> GetToetsen(Lesperiode lesperiode, bool forceRefresh = false);

        /// <summary>
        /// Unlike GetToetsen, forceRefresh has no default here, so callers must pass it.
        /// </summary>
        IObservable<Toets> GetToetsAsync(Lesperiode lesperiode, Toets toets, bool forceRefresh);

        IObservable<IList<Koppeling>> GetKoppelingen(Toets toets, bool forceRefresh = false);

        /// <summary>
        /// Overload of the Toets version for a GerelateerdeToets.
        /// </summary>
        IObservable<IList<Koppeling>> GetKoppelingen(GerelateerdeToets toets, bool forceRefresh = false);

        IObservable<IList<ToetsDeelnemer>> GetDeelnemers(Lesperiode lesperiode, Toets toets, bool forceRefresh = false);

        IObservable<IList<Periode>> GetPerioden(Koppeling koppeling, bool forceRefresh = false);

        IObservable<IList<Kolom>> GetKolommen(Studievak studievak, Periode periode, bool forceRefresh = false);

        IObservable<IList<GerelateerdeToets>> GetHerkansingen(Toets toets, bool forceRefresh = false);

        IObservable<Unit> UpdateKoppelingen(Lesperiode lesperiode, Toets toets);

        IObservable<Toets> UpdateToets(Lesperiode lesperiode, Toets toets);

        IObservable<(Cijfer Cijfer, IList<Cijfer> AlleCijferkolommen)> UpdateBeoordeling(Lesperiode lesperiode, Toets toets, ToetsDeelnemer deelnemer, Resultaat resultaat);

        IObservable<Unit> UpdateBeoordelingen(Toets toets);

        IObservable<Unit> DeleteToets(Lesperiode lesperiode, Toets toets);

        IObservable<Toets> PostToets(Lesperiode lesperiode, ToetsType toetstype, DateTime afnamedatum, Les les, string title);

        /// <summary>
        /// Takes the existing Toets as original plus the afnameOp date.
        /// </summary>
        IObservable<Toets> CreateHerkansing(Lesperiode lesperiode, Toets original, DateTime afnameOp);
    }
}
