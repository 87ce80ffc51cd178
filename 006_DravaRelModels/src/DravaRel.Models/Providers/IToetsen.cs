/*
 * Declares the test contract: two read-only observable collections, ToetsLijst and Lessen, with
 * update members, and Extend members that load related data into a Toets, Koppeling or Periode and
 * signal completion through IObservable<Unit>. Further members link a Toets to a Kolom and grade a
 * deelnemer. Others toggle vrijstelling and inhalen, publish, finalize and delete. Two creation
 * members emit the new Toets.
 */
using DynamicData;
using DravaRel.Models.Entities.Cijfers;
using System;
using System.Collections.ObjectModel;
using System.Reactive;

namespace DravaRel.Models.Providers
{
    public interface IToetsen
    {
        ReadOnlyObservableCollection<Toets> ToetsLijst { get; }
        ReadOnlyObservableCollection<Les> Lessen { get; }

        IObservable<Unit> UpdateToetsenAsync(DateTime date, bool forceRefresh = false);

        IObservable<Unit> ExtendToetsWithDetails(Toets toets, bool forceRefresh = false);

        IObservable<Unit> UpdateLessenAsync(bool forceRefresh = false);

        IObservable<Unit> ExtendToetsWithKoppelingen(Toets toets, bool forceRefresh = false);

        IObservable<Unit> ExtendToetsWithDeelnemers(Toets toets, bool forceRefresh = false);

        IObservable<Unit> ExtendKoppelingWithPerioden(Koppeling koppeling, bool forceRefresh = false);

        /// <summary>
        /// Needs both the Studievak and the Periode, unlike the single-object Extend members.
        /// </summary>
        IObservable<Unit> ExtendPeriodeWithKolommen(Studievak studievak, Periode periode, bool forceRefresh = false);

        IObservable<Unit> ExtendToetsWithCijferTeksten(Toets toets, bool forceRefresh = false);

        IObservable<Unit> ExtendToetsWithHerkansingen(Toets toets, bool forceRefresh = false);

        IObservable<Unit> ExtendGerelateerdeToetsWithKoppelingen(GerelateerdeToets toets, bool forceRefresh = false);

        IObservable<Unit> UpdateToetsKoppeling(Toets toets, Koppeling koppeling, Kolom kolom, Periode periode);

        /// <summary>
        /// Takes both a CijferTekstWaarde and a string cijferWaarde together; teltMee is true
        /// unless passed.
        /// </summary>
        IObservable<Unit> UpdateToetsBeoordeling(Toets toets, Koppeling koppeling, ToetsDeelnemer deelnemer, CijferTekstWaarde cijferTekstWaarde, string cijferWaarde, bool teltMee = true);

        IObservable<Unit> ToggleVrijstelling(Toets toets, ToetsDeelnemer deelnemer);

        IObservable<Unit> ToggleInhalen(Toets toets, ToetsDeelnemer deelnemer);

        IObservable<Unit> PublishToets(Toets toets);
        IObservable<Unit> FinalizeToets(Toets toets);

        IObservable<Unit> DeleteToets(Toets toets);

        IObservable<Toets> CreateToets(ToetsType toetstype, DateTime afnamedatum, Les les, string title);

        /// <summary>
        /// Takes only the original Toets and a date, whereas CreateToets also needs a type, a Les
        /// and a title.
        /// </summary>
        IObservable<Toets> CreateHerkansing(Toets origineel, DateTime afnamedatum);
    }
}
