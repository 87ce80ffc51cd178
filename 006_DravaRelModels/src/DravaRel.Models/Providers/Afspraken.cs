/*
 * Keeps a day-ordered list of appointment groups in step with the repositories and fills single
 * appointments with details, students, photos, attendance records and tasks. UpdateAfsprakenAsync
 * splits a range into Monday-start weeks and fetches them all at once. Each week's results, with
 * cancelled items from the change list added, go through a fixed sequence on the main-thread
 * scheduler: set change status, add to per-day groups, prune, then ensure today. The shared group
 * collection and the in-flight sync task are the state these methods share. Attendance changes are
 * posted or deleted through the repository and then re-fetched, so local records follow the
 * server.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using DynamicData;
using DynamicData.Binding;
using ReactiveUI;
using DravaRel.Utils;
using DravaRel.Utils.Http.ServiceExceptions;
using DravaRel.Utils.Services;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Models.Repos;

namespace DravaRel.Models.Providers
{
    public class Afspraken : IAfspraken
    {
        private readonly IAfsprakenRepo afsprakenRepo;
        private readonly IDeelnemersRepo deelnemersRepo;
        private readonly IPersonenRepo personenRepo;
        private readonly IVerantwoordingenRepo verantwoordingenRepo;

        /// <summary>
        /// Backing list for AfsprakenGroepen, kept in ascending Day order by the insert logic in
        /// AddAfsprakenToGroep and EnsureTodayInAfsprakenGroepen; every mutation after a fetch runs
        /// after ObserveOn(RxApp.MainThreadScheduler).
        /// </summary>
        private readonly ObservableCollection<AfsprakenGroep> afsprakenGroepen = new ObservableCollection<AfsprakenGroep>();

        /// <summary>
        /// Starts completed so the first UpdateAfsprakenAsync call starts a sync; later it holds a
        /// task that finishes only when the running sync's observable ends.
        /// </summary>
        private Task currentAfsprakenSync = Task.CompletedTask;
        
        /// <summary>
        /// Any null repository throws ArgumentNullException, so the rest of the class never checks
        /// them for null.
        /// </summary>
        public Afspraken(IAfsprakenRepo afsprakenRepo, IDeelnemersRepo deelnemersRepo, IVerantwoordingenRepo verantwoordingenRepo, IPersonenRepo personenRepo)
        {
            this.afsprakenRepo = afsprakenRepo ?? throw new ArgumentNullException(nameof(afsprakenRepo));
            this.deelnemersRepo = deelnemersRepo ?? throw new ArgumentNullException(nameof(deelnemersRepo));
            this.personenRepo = personenRepo ?? throw new ArgumentNullException(nameof(personenRepo));
            this.verantwoordingenRepo = verantwoordingenRepo ?? throw new ArgumentNullException(nameof(verantwoordingenRepo));
        }

        /// <summary>
        /// A new read-only wrapper is built on each get, but every wrapper views the same list, so
        /// callers still see later changes.
        /// </summary>
        public ReadOnlyObservableCollection<AfsprakenGroep> AfsprakenGroepen => new ReadOnlyObservableCollection<AfsprakenGroep>(afsprakenGroepen);

        public IObservable<Unit> UpdateAfsprakenAsync(DateTime begin, DateTime end, bool forceRefresh = false)
		{
            // one at a time
            var weeks = begin.DetermineWeeks(end).Select(Period.CreateWeekStartingMonday).ToList();
            // Only one week-range sync runs at a time; the check and the swap of
            // currentAfsprakenSync happen together under this lock.
            lock (currentAfsprakenSync)
            {
                // While a sync is running, the caller gets that sync's completion instead of its
                // own range, so the requested begin..end is not fetched on this call.
                if (!currentAfsprakenSync.IsCompleted)
                    return currentAfsprakenSync.ToObservable().Catch(Observable.Return(Unit.Default));

                // This source is completed only from Finally below, so the gate opens only once
                // the returned observable is subscribed and then completes, fails or is disposed.
                var select = new TaskCompletionSource<object>();

                 // Weeks are fetched concurrently through Merge, and LastOrDefaultAsync reduces
                 // them to a single value emitted after every week is done, or a default value if
                 // there are no weeks.
                 var observable = weeks
                    .Select(week => UpdateAfsprakenPeriod(week, forceRefresh))
                    .Merge()
                    .LastOrDefaultAsync()
                    .Finally(() => select.TrySetResult(null));

                currentAfsprakenSync = select.Task;

                return observable;
            }
        }

        /// <summary>
        /// The fetched copy's tasks are passed to MergeWith together with the caller's
        /// TakenInternal, and its properties are then copied onto the caller's instance, so that
        /// object is updated in place rather than replaced.
        /// </summary>
        public IObservable<Unit> ExtendAfspraakWithDetails(Afspraak afspraak, bool forceRefresh = false) =>
            afsprakenRepo.GetAfspraakAsync(afspraak, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(updatedAfspraak =>
                {
                    updatedAfspraak.TakenInternal.MergeWith(afspraak.TakenInternal);
                    return updatedAfspraak.CopyProperties(afspraak, false);
                });
        
        /// <summary>
        /// Concat runs the steps in order; the photo step's Merge enumerates LeerlingenInternal
        /// only when it is subscribed, so it sees the students added by the first step.
        /// </summary>
        public IObservable<Unit> ExtendAfspraakWithLeerlingenEnVerantwoordingen(Afspraak afspraak, bool forceRefresh = false)
        {
            return ExtendAfspraakWithDeelnemers(afspraak, DeelnameType.Leerling, forceRefresh)
                .Concat(ExtendAfspraakDeelnemersWithFotos(afspraak, forceRefresh))
                .Concat(ExtendAfspraakWithVerantwoordingen(afspraak, forceRefresh).ToUnit());
        }

        /// <summary>
        /// The default present reason is posted for each qualifying student concurrently, and a
        /// ConflictException for one student is swallowed. The appointment is then marked as
        /// accounted for, with VerantwoordOp set to today's date, and details and attendance are
        /// re-fetched with forceRefresh.
        /// </summary>
        public IObservable<Unit> VerantwoordAfspraak(Afspraak afspraak)
        {
            return verantwoordingenRepo.GetDefaultActiefPresentReden()
                .SelectMany(presentReden =>
                {
                    // Only students with no attendance records who are not present in another
                    // lesson get the default reason; others keep what they have.
                    var deelnemers =
                        afspraak.Leerlingen.Where(d => d.VerantwoordingenInternal.Count == 0 && !d.PresentInOtherLesson)
                            .ToList();

                    return deelnemers
                        .Select(deelnemer => PostVerantwoording(afspraak, deelnemer, presentReden)
                            .Catch((ConflictException _) => Observable.Return(Unit.Default)))
                        .Merge()
                        .Concat(afsprakenRepo.VerantwoordAfspraak(afspraak, _ =>
                            afspraak.VerantwoordOp = AppDateTime.Now.Date));
                })
                .Concat(ExtendAfspraakWithDetails(afspraak, true))
                .Concat(ExtendAfspraakWithVerantwoordingen(afspraak, true).ToUnit());
        }

        /// <summary>
        /// Reconciles a student's records with the chosen reasons: new holds the chosen reasons the
        /// student lacks, and removed holds the held reasons not chosen, ignoring Present-type
        /// ones. For example, holding A and choosing A and B posts B and deletes nothing.
        /// </summary>
        public IObservable<Unit> UpdateVerantwoordingSelection(Afspraak afspraak, LeerlingDeelnemer deelnemer, IList<Reden> redenen)
        {
            var newSelectType = Reden.DetermineSelectionType(redenen);
            var newReasons = redenen.Where(r => !deelnemer.HasSpecificReden(r)).ToList();
            var newVerantwoordingen =
                newReasons.Select(r => PostVerantwoording(afspraak, deelnemer, r)).Concat();

            var removedVerantwoordingen = deelnemer.VerantwoordingenExcept(redenen)
                .Where(r => r.Reden.Type != RedenType.Present).ToList();

            var deletedVerantwoordingen = removedVerantwoordingen
                .Select(v => verantwoordingenRepo.DeleteVerantwoording(afspraak, deelnemer, v)).Concat();
            
            IObservable<Unit> update;
            // With no selection, only deletions run. In multi mode when the student is already
            // multi, posts run first and deletions follow. Otherwise only posts run, so in single
            // mode or when switching into multi nothing is deleted here.
            switch (newSelectType)
            {
                case SelectionType.NoSelection:
                    update = deletedVerantwoordingen;
                    break;
                case SelectionType.Multi when deelnemer.CurrentSelectionType == SelectionType.Multi:
                    update = Observable.Concat(newVerantwoordingen, deletedVerantwoordingen);
                    break;
                default:
                    update = newVerantwoordingen;
                    break;
            }

            // Re-fetching attendance afterwards reduces the bool stream to one value; after a
            // ConflictException the re-fetch runs first and the error is rethrown, so local
            // records match the server before the caller sees the failure.
            var syncVerantwoordingen = ExtendAfspraakWithVerantwoordingen(afspraak, true).LastOrDefaultAsync()
                .ToUnit();
            
            return Observable
                .Concat(update, syncVerantwoordingen)
                .Catch((ConflictException ex) => syncVerantwoordingen.SelectMany(_ => Observable.Throw<Unit>(ex)));
        }
        
        /// <summary>
        /// Pass-through to the repository, with no change to the local groups.
        /// </summary>
        public Task<IList<Afspraak>> GetGerelateerdeAfspraken(Afspraak afspraak) =>
            afsprakenRepo.GetGerelateerdeAfspraken(afspraak);

        public Task<Unit> RegistratiesOvernemen(Afspraak from, Afspraak to) =>
            afsprakenRepo.RegistratiesOvernemen(from, to);
        
        /// <summary>
        /// After the server delete, the appointment is removed from every group on a day its period
        /// covers; groups left empty are dropped, today's included.
        /// </summary>
        public IObservable<Unit> DeleteAfspraak(Afspraak afspraak) =>
            afsprakenRepo.DeleteAfspraak(afspraak).DoOnMainThread(_ =>
            {
                var groupsWithAfspraak = afsprakenGroepen.Where(groep => afspraak.Period.IsOnDay(groep.Day)).ToList();
                foreach (var group in groupsWithAfspraak)
                {
                    group.AfsprakenInternal.Remove(afspraak);
                }
                
                RemoveEmptyGroepen();
            });

        public IObservable<Unit> WijzigingGelezen(Afspraak afspraak) =>
            afsprakenRepo.WijzigingGelezen(afspraak);

        /// <summary>
        /// Onbekend is treated as Huiswerk. The sanitized text is used only to test for blank
        /// content; comparison and repository calls use the raw inhoud.
        /// </summary>
        public IObservable<Unit> UpdateTaak(Afspraak afspraak, TaakType type, string inhoud)
        {
            if (type == TaakType.Onbekend)
                type = TaakType.Huiswerk;

            var taak = afspraak.Huiswerk;
            var sanitizedInhoud = inhoud.SanitizeHtml();
            if (taak == null)
            {
                return string.IsNullOrWhiteSpace(sanitizedInhoud)
                    ? Observable.Return(Unit.Default)
                    : afsprakenRepo.CreateTaak(afspraak, type, inhoud).ToUnit();
            }

            // Same type and identical raw text means nothing to send, so the call completes at
            // once.
            if (taak.Type == type && taak.Inhoud == inhoud)
            {
                return Observable.Return(Unit.Default);
            }
            
            if (string.IsNullOrWhiteSpace(sanitizedInhoud))
            {
                return afsprakenRepo.DeleteTaak(afspraak, taak);
            }

            // A change that keeps the task on the same side of IsTest is updated in place;
            // crossing between test and non-test deletes the old task first and then creates a new
            // one.
            if (type.IsTest() == taak.IsTest)
            {
                return afsprakenRepo.UpdateTaak(afspraak, taak, type, inhoud);
            }
            
            return Observable.Concat(
                afsprakenRepo.DeleteTaak(afspraak, taak),
                afsprakenRepo.CreateTaak(afspraak, type, inhoud).ToUnit());
        }

        /// <summary>
        /// Examen appointments get an empty sequence, because Observable.If has no else branch;
        /// Defer delays the fetch until subscription. The result is true when the server's groups
        /// match the local ones in count and membership and every fetched item already exists
        /// locally; it is computed before merging.
        /// </summary>
        public IObservable<bool> ExtendAfspraakWithVerantwoordingen(Afspraak afspraak, bool forceRefresh = false) =>
            Observable.If(() => afspraak.Type != AfspraakType.Examen, Observable.Defer(() =>
                verantwoordingenRepo.GetVerantwoordingenAsync(afspraak, forceRefresh)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Select(updatedVerantwoordingen =>
                    {
                        var appVerantwoordingen = afspraak.VerantwoordingenInternal
                            .SelectMany(vi => vi.ItemsInternal)
                            .ToList();
                        var unchanged =
                            updatedVerantwoordingen.Count == afspraak.VerantwoordingenInternal.Count &&
                            !updatedVerantwoordingen.Except(afspraak.VerantwoordingenInternal).Any() &&
                            updatedVerantwoordingen.All(ven => ven.ItemsInternal.All(appVerantwoordingen.Contains));
                        
                        updatedVerantwoordingen.MergeWith(afspraak.VerantwoordingenInternal);
                        MergeVerantwoordingenToDeelnemer(afspraak);
                        return unchanged;
                    })));

        /// <summary>
        /// After creation, the appointment is placed only if groups already exist, and only within
        /// the span from the earliest group day to the end of the latest. A single-day appointment
        /// starting outside that span is not added.
        /// </summary>
        public IObservable<Afspraak> CreateAfspraak(Period period, IEnumerable<Persoon> deelnames, string inhoud, IEnumerable<string> locaties, string onderwerp)
        {
            var deelnemers = deelnames.Select(d => new Deelname(d));
            return afsprakenRepo.CreateAfspraak(period, deelnemers, inhoud, locaties, onderwerp)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(afspraak =>
                {
                    if (afsprakenGroepen.Any()) // NOTE: Sorry, hacky but previously working Date Removal / Add.
                    {
                        var syncedPeriod = new Period(afsprakenGroepen.Min(g => g.Day), afsprakenGroepen.Max(g => g.Day.EndOfDay()));
                        if (afspraak.Period.IsMultiDay)
                        {
                            AddMultiDayAfsprakenToGroeps(syncedPeriod, new []{afspraak});
                        }
                        else if (afspraak.Begin.FallsWithin(syncedPeriod))
                        {
                            AddSingleDayAfsprakenToGroeps(new []{afspraak});
                        }
                    }
                    return afspraak;
                });
        }
        
        /// <summary>
        /// Looks the student up by Id in the appointment's own list; if no match exists, the photo
        /// is dropped.
        /// </summary>
        private static Unit MergeFoto(Afspraak afspraakToUpdate, LeerlingDeelnemer updatedDeelnemer, byte[] foto)
        {
            var deelnemer = afspraakToUpdate.LeerlingenInternal.FirstOrDefault(e => updatedDeelnemer.Id == e.Id);
            if (deelnemer != null)
            {
                deelnemer.Foto = foto;
            }

            return Unit.Default;
        }

        /// <summary>
        /// Splits each student's records by PersoonId. Records of this appointment, or any group
        /// holding a Ziek item, go to the student's own list, while records from other appointments
        /// go to AndereAfspraakVerantwoordingenInternal, so a Ziek group from another appointment
        /// ends up in both.
        /// </summary>
        private static Unit MergeVerantwoordingenToDeelnemer(Afspraak afspraak)
        {
            foreach (var deelnemer in afspraak.LeerlingenInternal)
            {
                var deelnemerVerantwoordingen = afspraak.VerantwoordingenInternal
                    .Where(dv => dv.PersoonId == deelnemer.Id)
                    .ToList();

                deelnemerVerantwoordingen
                    .Where(vw => vw.AfspraakId == afspraak.Id || vw.ItemsInternal.Any(i => i.Reden.Type == RedenType.Ziek))
                    .SelectMany(vwen => vwen.ItemsInternal)
                    .MergeWith(deelnemer.VerantwoordingenInternal);
                
                deelnemerVerantwoordingen
                    .Where(vw => vw.AfspraakId != afspraak.Id)
                    .SelectMany(vwen => vwen.ItemsInternal)
                    .MergeWith(deelnemer.AndereAfspraakVerantwoordingenInternal);
            }

            return Unit.Default;
        }
        
        /// <summary>
        /// Takes the old version of each Vervallen change, gives it an empty Lesuur if it has none,
        /// and marks it Vervallen so it can be shown beside the fetched appointments.
        /// </summary>
        private static IList<Afspraak> GetVervallenAfspraken(IList<AfspraakWijziging> wijzigingen) => wijzigingen
            .Where(w => w.WijzigingType() == WijzigingType.Vervallen)
            .Select(w => w.Oud)
            .Select(vervallen =>
            {
                vervallen.Lesuur = vervallen.Lesuur ?? new Lesuur();
                vervallen.WijzigingType = WijzigingType.Vervallen;
                return vervallen;
            }).ToList();
        
        /// <summary>
        /// The cancelled items are merged on the fetch thread; only the group updates move to the
        /// main thread.
        /// </summary>
        private IObservable<Unit> UpdateAfsprakenPeriod(Period period, bool forceRefresh = false) =>
            afsprakenRepo.GetAfsprakenAsync(period, forceRefresh)
                .Select(update => MergeWijzigingenIntoAfspraken(update))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(afspraken =>
                    MergeAfsprakenTakenUpdate(period, afspraken));

        /// <summary>
        /// For an Absent reason, each non-presence record is deleted first, one after another.
        /// LastOrDefaultAsync emits once even when nothing is deleted, so the post always runs
        /// exactly once.
        /// </summary>
        private IObservable<Unit> PostVerantwoording(Afspraak afspraak, LeerlingDeelnemer deelnemer, Reden reden)
        {
            var deleteExtraVerantwoordingen = Observable.If(() => reden.Type == RedenType.Absent,
                deelnemer.VerantwoordingenExPresentie.ToObservable()
                    .Select(v => verantwoordingenRepo.DeleteVerantwoording(afspraak, deelnemer, v)).Concat());
            
            return deleteExtraVerantwoordingen.LastOrDefaultAsync()
                .SelectMany(_ => verantwoordingenRepo.PostVerantwoording(afspraak, deelnemer, reden));
        }
        
        /// <summary>
        /// Skips Examen appointments, like the attendance fetch, and loads only the requested
        /// participant type.
        /// </summary>
        private IObservable<Unit> ExtendAfspraakWithDeelnemers(Afspraak afspraak, DeelnameType deelnameType, bool forceRefresh) =>
            Observable.If(() => afspraak.Type != AfspraakType.Examen, Observable.Defer(() =>
                deelnemersRepo.GetDeelnemersAsync(afspraak, deelnameType, forceRefresh)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Select(deelnemers => deelnemers.MergeWith(afspraak.LeerlingenInternal))));

        /// <summary>
        /// Photos load concurrently, one request per student; with no students the sequence
        /// completes at once.
        /// </summary>
        private IObservable<Unit> ExtendAfspraakDeelnemersWithFotos(Afspraak afspraak, bool forceRefresh)
        {
            return afspraak.LeerlingenInternal.Select(deelnemer => ExtendAfspraakDeelnemerWithFoto(afspraak, deelnemer, forceRefresh)).Merge();
        }

        private IObservable<Unit> ExtendAfspraakDeelnemerWithFoto(Afspraak afspraak, LeerlingDeelnemer deelnemer, bool forceRefresh)
        {
            return personenRepo.GetFotoAsync(deelnemer, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(foto => MergeFoto(afspraak, deelnemer, foto));
        }

        /// <summary>
        /// The cancelled items are appended to the list the repository returned, so that list
        /// itself is changed and returned.
        /// </summary>
        private IList<Afspraak> MergeWijzigingenIntoAfspraken((IList<Afspraak> Afspraken, IList<AfspraakWijziging> Wijzigingen) update)
        {
            var vervallen = GetVervallenAfspraken(update.Wijzigingen);
            update.Afspraken.AddRange(vervallen);
            return update.Afspraken;
        }
        
        /// <summary>
        /// Order matters. Status is set on existing items before merging, and pruning follows the
        /// additions. EnsureTodayInAfsprakenGroepen runs last because RemoveMissingAfspraken would
        /// otherwise drop today's placeholder, which is not in the fetched list.
        /// </summary>
        private Unit MergeAfsprakenTakenUpdate(Period period, IList<Afspraak> afspraken)
        {
            UpdateAfsprakenWijzigingStatus(period, afspraken);
            AddSingleDayAfsprakenToGroeps(afspraken);
            AddMultiDayAfsprakenToGroeps(period, afspraken);
            RemoveMissingAfspraken(period, afspraken);
            EnsureTodayInAfsprakenGroepen();
            return Unit.Default;
        }

        private void UpdateAfsprakenWijzigingStatus(Period period, IList<Afspraak> afspraken)
        {
            var existingAfspraken = AfsprakenGroepen
                .Where(g => g.Day.FallsWithin(period))
                .SelectMany(g => g);
                
            foreach (var existingAfspraak in existingAfspraken)
            {
                // An existing item takes the change type of the fetched item it matches with ==,
                // or Geen when it no longer appears in the fetch.
                existingAfspraak.WijzigingType = afspraken.FirstOrDefault(a2 => a2 == existingAfspraak)?.WijzigingType ?? WijzigingType.Geen;
            }
        }

        private void AddSingleDayAfsprakenToGroeps(IList<Afspraak> newAfspraken)
        {
            // Single-day items are grouped by the date of their begin; multi-day items are left to
            // AddMultiDayAfsprakenToGroeps.
            var afsprakenGroups = newAfspraken.Where(a => !a.Period.IsMultiDay)
                .GroupBy(afspraak => afspraak.Period.Begin.Date)
                .ToList();
            foreach (var group in afsprakenGroups)
            {
                AddAfsprakenToGroep(group.Key, group);
            }
        }
        
        private void AddMultiDayAfsprakenToGroeps(Period period, IList<Afspraak> newAfspraken)
        {
            var multiDayAfspraken = newAfspraken.Where(a => a.Period.IsMultiDay);
            foreach (var afspraak in multiDayAfspraken)
            {
                // Walks each date of the given period, not of the appointment, so a multi-day item
                // is added only to days inside both; days it covers outside the period are left
                // alone.
                for (var date = period.Begin.Date; date <= period.End.Date; date = date.AddDays(1))
                {
                    if (afspraak.Period.IsOnDay(date))
                        AddAfsprakenToGroep(date, new List<Afspraak>{ afspraak });
                }
            }
        }

        /// <summary>
        /// An existing day group is passed to MergeWith. A new group is sorted with DefaultSort and
        /// inserted before the first later day to keep ascending order: with groups Mon and Wed, a
        /// Tue group goes in at Wed's index, 1.
        /// </summary>
        private void AddAfsprakenToGroep(DateTime date, IEnumerable<Afspraak> afspraken)
        {
            var existingGroep = afsprakenGroepen.FirstOrDefault(ag => ag.Day == date);
            if (existingGroep == null)
            {
                var sortedAfspraken = afspraken.OrderBy(a => a, Afspraak.DefaultSort);
                var newGroep = new AfsprakenGroep(date, new ObservableCollection<Afspraak>(sortedAfspraken));
                var insertBeforeGroep = afsprakenGroepen.FirstOrDefault(ag => ag.Day > date.Date);
                if (insertBeforeGroep == null)
                {
                    afsprakenGroepen.Add(newGroep);
                }
                else
                {
                    var insertIndex = afsprakenGroepen.IndexOf(insertBeforeGroep);
                    afsprakenGroepen.Insert(insertIndex, newGroep);
                }
            }
            else
            {
                afspraken.MergeWith(existingGroep.AfsprakenInternal, true, false);
            }
        }

        /// <summary>
        /// Each day group within the period keeps only the fetched items whose period covers that
        /// day, which includes multi-day ones.
        /// </summary>
        private void RemoveMissingAfspraken(Period period, IList<Afspraak> afspraken)
        {
            var existingGroepen = afsprakenGroepen.Where(ag => ag.Day >= period.Begin && ag.Day <= period.End);
            foreach (var afsprakenGroep in existingGroepen)
            {
                var afsprakenOpDag = afspraken.Where(afspraak => afspraak.Period.IsOnDay(afsprakenGroep.Day));
                afsprakenGroep.AfsprakenInternal.RemoveMissing(afsprakenOpDag);
            }
        }

        /// <summary>
        /// Today always has a group. If it is empty, an Onbekend item spanning the whole day is
        /// added so the day is not blank.
        /// </summary>
        private void EnsureTodayInAfsprakenGroepen()
        {
            var today = AfsprakenGroepen.FirstOrDefault(a => a.Day == AppDateTime.Today);
            if (today == null)
            {
                today = new AfsprakenGroep(AppDateTime.Today, new ObservableCollection<Afspraak>());
                afsprakenGroepen.InsertSorted(today, Comparer<AfsprakenGroep>.Create((x, y) => x.Day.CompareTo(y.Day)));
            }

            if (today.Count == 0)
            {
                var noLessons = new Afspraak {Type = AfspraakType.Onbekend};
                noLessons.Period.Begin = AppDateTime.Today;
                noLessons.Period.End = AppDateTime.Today.EndOfDay();
                today.AfsprakenInternal.Add(noLessons);
            }
        }
        
        /// <summary>
        /// Removes every group with no appointments; only DeleteAfspraak calls this.
        /// </summary>
        private void RemoveEmptyGroepen()
        {
            var emptyGroups = afsprakenGroepen.Where(g => !g.Any()).ToList();
            afsprakenGroepen.RemoveMany(emptyGroups);
        }
    }
}
