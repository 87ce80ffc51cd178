/*
 * Keeps an observable list of tests (toetsen) and lessons, and fills in a test's details, links,
 * participants, retakes and columns on demand by fetching them from repositories. Most operations
 * first resolve the lesson period for a date through the school structure repo and then call the
 * tests repo with it. Results are merged into observable collections or copied onto the existing
 * objects after switching to the main thread scheduler, so bound views see changes on the UI
 * thread. Writes such as grading, publishing, finalizing and relinking go to the repo first and
 * only then change local state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Extensions;
using DravaRel.Models.Repos;
using DravaRel.Utils;
using DravaRel.Utils.Http.ServiceExceptions;
using DravaRel.Utils.Services;
using ReactiveUI;
using Xamarin.Forms.Internals;

namespace DravaRel.Models.Providers
{
    public class Toetsen : IToetsen
    {
        private readonly ICijfers cijfers;
        private readonly IToetsenRepo toetsenRepo;
        private readonly ISchoolstructuurRepo schoolstructuurRepo;

        /// <summary>
        /// Backing store for ToetsLijst; the code here changes it only after switching to the main
        /// thread scheduler or inside DoOnMainThread.
        /// </summary>
        private readonly ObservableCollection<Toets> toetsLijst = new ObservableCollection<Toets>();
        private readonly ObservableCollection<Les> lessen = new ObservableCollection<Les>();

        public Toetsen(
            ICijfers cijfers,
            IToetsenRepo toetsenRepo,
            ISchoolstructuurRepo schoolstructuurRepo)
        {
            this.cijfers = cijfers ?? throw new ArgumentNullException(nameof(cijfers));
            this.toetsenRepo = toetsenRepo ?? throw new ArgumentNullException(nameof(toetsenRepo));
            this.schoolstructuurRepo = schoolstructuurRepo ?? throw new ArgumentNullException(nameof(schoolstructuurRepo));
        }

        /// <summary>
        /// Each access builds a new read-only wrapper over the same collection, so changes show
        /// through, but two reads are never the same reference.
        /// </summary>
        public ReadOnlyObservableCollection<Toets> ToetsLijst =>
            new ReadOnlyObservableCollection<Toets>(toetsLijst);

        public ReadOnlyObservableCollection<Les> Lessen =>
            new ReadOnlyObservableCollection<Les>(lessen);

        /// <summary>
        /// The forceRefresh flag is passed straight to the repo; the fetched tests are merged into
        /// toetsLijst rather than replacing it.
        /// </summary>
        public IObservable<Unit> UpdateToetsenAsync(DateTime date, bool forceRefresh = false) =>
            schoolstructuurRepo.GetLesperiode(date)
                .SelectMany(lesperiode => toetsenRepo.GetToetsen(lesperiode, forceRefresh))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(toetsen => toetsen.MergeWith(toetsLijst));

        /// <summary>
        /// The fetched test is copied onto the given instance instead of replacing it, so the entry
        /// held in toetsLijst keeps its identity.
        /// </summary>
        public IObservable<Unit> ExtendToetsWithDetails(Toets toets, bool forceRefresh = false) =>
            schoolstructuurRepo.GetLesperiode(toets.AfnameOp)
                .SelectMany(lesperiode =>
                        toetsenRepo.GetToetsAsync(lesperiode, toets, forceRefresh)
                            .ObserveOn(RxApp.MainThreadScheduler)
                            .Select(updatedToets => updatedToets.CopyProperties(toets, false))
                );

        public IObservable<Unit> ExtendToetsWithKoppelingen(Toets toets, bool forceRefresh = false) =>
            toetsenRepo.GetKoppelingen(toets, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(koppelingen => koppelingen.MergeWith(toets.KoppelingenInternal));

        public IObservable<Unit> ExtendToetsWithDeelnemers(Toets toets, bool forceRefresh = false) =>
            schoolstructuurRepo.GetLesperiode(toets.AfnameOp)
                .SelectMany(lesperiode =>
                    toetsenRepo
                        .GetDeelnemers(lesperiode, toets, forceRefresh)
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Select(deelnemers =>
                            {
                                // The entered count is recomputed from the fresh participant list
                                // before merging; for example, 3 of 5 participants with
                                // HasBeoordeling gives 3.
                                toets.Status.AantalIngevoerd = deelnemers.Count(d => d.HasBeoordeling);
                                return deelnemers.MergeWith(toets.DeelnemersInternal, false, false, 10);
                            }
                        )

                );

        public IObservable<Unit> ExtendKoppelingWithPerioden(Koppeling koppeling, bool forceRefresh = false) =>
            toetsenRepo
                .GetPerioden(koppeling, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(perioden => perioden.MergeWith(koppeling.PeriodenInternal));

        public IObservable<Unit> ExtendPeriodeWithKolommen(Studievak studievak, Periode periode, bool forceRefresh = false) =>
            toetsenRepo
                .GetKolommen(studievak, periode, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(kolommen =>
                {
                    return kolommen.MergeWith(periode.KolommenInternal);
                });

        public IObservable<Unit> ExtendToetsWithHerkansingen(Toets toets, bool forceRefresh = false) =>
            toetsenRepo.GetHerkansingen(toets, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(toetsen =>
                {
                    return toetsen.MergeWith(toets.HerkansingenInternal);
                });

        public IObservable<Unit> ExtendGerelateerdeToetsWithKoppelingen(GerelateerdeToets toets, bool forceRefresh = false) =>
            toetsenRepo.GetKoppelingen(toets, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(koppelingen => koppelingen.MergeWith(toets.KoppelingenInternal))
                .ToUnit();

        /// <summary>
        /// The new column is set before the server call and the previous one is restored only on a
        /// ServiceException; other exception types leave the new column in place.
        /// </summary>
        public IObservable<Unit> UpdateToetsKoppeling(Toets toets, Koppeling koppeling, Kolom kolom, Periode periode)
        {
            var prev = koppeling.Kolom;
            // A clone is used so that setting its Periode does not alter the Kolom instance the
            // caller passed in.
            koppeling.Kolom = (Kolom)kolom.Clone();
            koppeling.Kolom.Periode = periode;

            return
                schoolstructuurRepo.GetLesperiode(toets.AfnameOp)
                    .SelectMany(lesperiode => toetsenRepo.UpdateKoppelingen(lesperiode, toets)
                            .ObserveOn(RxApp.MainThreadScheduler)
                            .Catch<Unit, ServiceException>(serviceException =>
                                {
                                    koppeling.Kolom = prev;
                                    return Observable.Throw<Unit>(serviceException);
                                }
                            )
                            .SelectMany(_ => ExtendToetsWithDetails(toets).LastOrDefaultAsync()));
        }

        /// <summary>
        /// Sends one request per link that has a column and merges them; with no such links the
        /// merged sequence completes without emitting.
        /// </summary>
        public IObservable<Unit> ExtendToetsWithCijferTeksten(Toets toets, bool forceRefresh = false) =>
            toets.Koppelingen
                .Where(koppeling => koppeling.Kolom != null)
                .Select(koppeling => cijfers.ExtendKolomWithCijferTeksten(koppeling.Kolom, forceRefresh))
                .Merge();

        public IObservable<Unit> UpdateToetsBeoordeling(Toets toets, Koppeling koppeling, ToetsDeelnemer deelnemer,
            CijferTekstWaarde cijferTekstWaarde, string cijferWaarde, bool teltMee = true)
        {
            // Text columns take the code of the chosen text value, other columns take the typed
            // value; blank or whitespace input becomes null.
            var cijferValue = koppeling.Kolom.IsTekstInvoeren
                ? cijferTekstWaarde.Code
                : cijferWaarde;
            cijferValue = string.IsNullOrWhiteSpace(cijferValue) ? null : cijferValue;

            var beoordeling = toets.IsGepubliceerd
                ? deelnemer.DefinitieveBeoordeling
                : deelnemer.VoorlopigeBeoordeling;
            // Skips the server call when nothing changed; with no existing beoordeling the TeltMee
            // comparison is null against a bool, so the update is still sent.
            if (beoordeling?.Waarde == cijferValue && beoordeling?.TeltMee == teltMee)
            {
                return Observable.Return(Unit.Default);
            }

            return UpdateBeoordeling(toets, deelnemer, new Resultaat { Waarde = cijferValue, TeltMee = teltMee });
        }

        /// <summary>
        /// The flag is the negation of the current one; a missing cijfer counts as not set, so the
        /// first toggle sends true.
        /// </summary>
        public IObservable<Unit> ToggleVrijstelling(Toets toets, ToetsDeelnemer deelnemer) =>
            UpdateBeoordeling(toets, deelnemer, new Resultaat { IsVrijstelling = GetCijferToToggle(toets, deelnemer)?.IsVrijstelling != true });

        public IObservable<Unit> ToggleInhalen(Toets toets, ToetsDeelnemer deelnemer) =>
            UpdateBeoordeling(toets, deelnemer, new Resultaat { MoetInhalen = GetCijferToToggle(toets, deelnemer)?.MoetInhalen != true });

        /// <summary>
        /// UpdateToets copies the published state back onto toets first; then each participant's
        /// beoordeling is published locally before the beoordelingen are sent, and related tests
        /// are refreshed only when the test is herkansbaar.
        /// </summary>
        public IObservable<Unit> PublishToets(Toets toets) =>
            UpdateToets(toets, clone => clone.IsGepubliceerd = true)
                .DoOnMainThread(updated => toets.DeelnemersInternal.ForEach(d => d.PubliceerBeoordeling()))
                .SelectMany(updated =>
                    Observable.Merge(
                        toetsenRepo.UpdateBeoordelingen(toets),
                        Observable.If(() => toets.IsHerkansbaar, ExtendRelatedWithDetails(updated))
                    ).LastOrDefaultAsync()
                );

        /// <summary>
        /// UpdateToets has already copied the result onto toets; this copies it again on the main
        /// thread.
        /// </summary>
        public IObservable<Unit> FinalizeToets(Toets toets) =>
            UpdateToets(toets, clone => clone.IsAfgerond = true)
                .DoOnMainThread(updated => updated.CopyProperties(toets, false))
                .ToUnit();

        /// <summary>
        /// The test is removed from the list only after the repo delete emits.
        /// </summary>
        public IObservable<Unit> DeleteToets(Toets toets) =>
            schoolstructuurRepo.GetLesperiode(toets.AfnameOp)
                .SelectMany(lesperiode => toetsenRepo.DeleteToets(lesperiode, toets))
                .DoOnMainThread(_ => toetsLijst.Remove(toets));

        public IObservable<Toets> CreateToets(ToetsType toetstype, DateTime afnamedatum, Les les, string title) =>
            schoolstructuurRepo.GetLesperiode(afnamedatum)
                .SelectMany(lesperiode => toetsenRepo.PostToets(lesperiode, toetstype, afnamedatum, les, title))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(toets =>
                {
                    // The posted test is merged in and then looked up again, so the caller
                    // receives the instance held in the list; First throws if no equal entry is
                    // found.
                    toets.MergeWith(toetsLijst, true);
                    return ToetsLijst.First(t => t == toets);
                });

        public IObservable<Unit> UpdateLessenAsync(bool forceRefresh = false)
        {
            // Lessons are always loaded for the period containing the current AppDateTime, not for
            // a date given by the caller.
            var lessenObservable =
                schoolstructuurRepo.GetLesperiode(AppDateTime.Now)
                    .SelectMany(periode => cijfers.GetLessen(new Period(periode.Begin, periode.Einde), forceRefresh));
            return lessenObservable
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(lessen => lessen.MergeWith(this.lessen, appendAndUpdateOnly: false));
        }

        /// <summary>
        /// After creating the retake on the server, the original's period is reloaded with
        /// forceRefresh, then related tests are refreshed; LastAsync waits for both to finish
        /// before the list entry equal to the new retake is returned.
        /// </summary>
        public IObservable<Toets> CreateHerkansing(Toets origineel, DateTime afnamedatum) =>
            schoolstructuurRepo.GetLesperiode(origineel.AfnameOp)
                .SelectMany(lesperiode => toetsenRepo.CreateHerkansing(lesperiode, origineel, afnamedatum))
                .SelectMany(herkansing =>
                    UpdateToetsenAsync(origineel.AfnameOp, true)
                        .Concat(ExtendRelatedWithDetails(herkansing))
                        .LastAsync()
                        .ObserveOn(RxApp.MainThreadScheduler)
                        .Select(_ => toetsLijst.First(t => t == herkansing))
                );

        /// <summary>
        /// Unpublished tests work on the draft beoordeling, published ones on the definitive one; a
        /// null participant yields null.
        /// </summary>
        private static Cijfer GetCijferToToggle(Toets toets, ToetsDeelnemer toetsDeelnemer) =>
            !toets.IsGepubliceerd
                ? toetsDeelnemer?.VoorlopigeBeoordeling
                : toetsDeelnemer?.DefinitieveBeoordeling;

        private IObservable<Unit> UpdateBeoordeling(Toets toets, ToetsDeelnemer deelnemer, Resultaat resultaat) =>
            schoolstructuurRepo.GetLesperiode(toets.AfnameOp)
                .SelectMany(
                    lesperiode =>
                        toetsenRepo.UpdateBeoordeling(lesperiode, toets, deelnemer, resultaat))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(response =>
                    {
                        // The delta is computed before deelnemer.UpdateBeoordeling applies the
                        // response, so it compares against the beoordeling as it was before this
                        // change.
                        toets.Status.AantalIngevoerd += deelnemer.GetDeltaAantalIngevoerd(toets, response.Item1);
                        return deelnemer.UpdateBeoordeling(toets, response.Item1, response.Item2);
                    }
                );

        /// <summary>
        /// Changes are made on a clone built when the period resolves, so the local test stays
        /// unchanged if the server call fails and is only overwritten by the server's response.
        /// </summary>
        private IObservable<Toets> UpdateToets(Toets toets, Action<Toets> updateAction) =>
            schoolstructuurRepo.GetLesperiode(toets.AfnameOp)
                .SelectMany(lesperiode =>
                    {
                        var clone = new Toets();
                        toets.CopyProperties(clone);
                        updateAction(clone);
                        return toetsenRepo.UpdateToets(lesperiode, clone);
                    }
                )
                .DoOnMainThread(updated => updated.CopyProperties(toets, false));

        /// <summary>
        /// Defer makes the filter over toetsLijst run at subscription time, after any earlier
        /// reload in the same chain has refreshed the list; each matching test is reloaded with
        /// forceRefresh.
        /// </summary>
        private IObservable<Unit> ExtendRelatedWithDetails(Toets toets) =>
            Observable.Defer(() =>
                {
                    var toetsen = toetsLijst.Where(toets.HasTheSameBovenliggendeId).ToList();
                    return Observable.Merge(
                            toetsen.Select(t => ExtendToetsWithDetails(t, forceRefresh: true))
                    ).ToUnit();
                }
            );
    }
}
