/*
 * Reads and changes appointments (Afspraak), their tasks (Taak) and change notices
 * (AfspraakWijziging) through the agenda proxy, keeping an object cache in step. Each read passes
 * an endpoint's FetchLatest(forceRefresh) and a builder that takes a GetType to
 * ObjectCache.GetAndFetchLatest; the builder zips the cached lists into merged entities. Each
 * write calls the proxy first and only then patches the affected cached lists, both the
 * per-afspraak entries and the week lists, so later reads reflect the change. Default URIs are
 * built from the account that is active at call time.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using Persoon = DravaRel.Models.Entities.Personen.Persoon;
using DravaRel.Models.Extensions;
using DravaRel.Models.Providers;
using DravaRel.Models.Proxies;
using DravaRel.Utils;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Unit = System.Reactive.Unit;

namespace DravaRel.Models.Repos
{
    public class AfsprakenRepo : BaseRepo, IAfsprakenRepo
    {
        /// <summary>
        /// Read on every call through ActiveUserAccount, so switching accounts changes the default
        /// URIs without rebuilding the repository.
        /// </summary>
        private readonly IAccounts accounts;
        private readonly IAgendaProxy agenda;

        public AfsprakenRepo(IAccounts accounts, Utils.Services.IConnectivity connectivity, IAgendaProxy agendaProxy, Utils.Services.IObjectCache objectCache)
            : base(connectivity, objectCache)
        {
            // Connectivity and objectCache are handed to the base class.
            if (accounts == null) { throw new ArgumentNullException(nameof(accounts)); }
            if (agendaProxy == null) { throw new ArgumentNullException(nameof(agendaProxy)); }
            this.accounts = accounts;
            this.agenda = agendaProxy;
        }

        private UserAccount ActiveUserAccount => accounts.ActiveUserAccount;

        /// <summary>
        /// forceRefresh only affects FetchLatest on the afspraken endpoint; the builder then
        /// combines afspraken, taken and wijzigingen for the same period.
        /// </summary>
        public IObservable<(IList<Afspraak> Afspraken, IList<AfspraakWijziging> Wijzigingen)> GetAfsprakenAsync(Period period, bool forceRefresh)
            => ObjectCache.GetAndFetchLatest(
                    Connectivity,
                    AfsprakenEndpoint(period).FetchLatest(forceRefresh),
                    type =>
                        AfsprakenTakenWijzigingen(type, period)
                );

        public IObservable<IList<Afspraak>> GetPersoonAfsprakenAsync(Persoon persoon, Period period, bool forceRefresh)
        {
            // exclude wijzigingen from the query, as these are only applicable to the ActiveUser.
            var afsprakenEndpoint = PersoonAfsprakenEndpoint(persoon, period);
            // The endpoint is built once and reused for both FetchLatest and the cache read, so
            // both refer to the same URI.
            return ObjectCache.GetAndFetchLatest(
                    Connectivity,
                    afsprakenEndpoint.FetchLatest(forceRefresh),
                    type =>
                        Observable.Zip(
                            ObjectCache.GetZenApiList(type, afsprakenEndpoint),
                            ObjectCache.GetZenApiList(type, PersoonTakenEndpoint(persoon, period)),
                            MergeTakenWithAfspraken
                        )
                );
        }

        public IObservable<Afspraak> GetAfspraakAsync(Afspraak afspraak, bool forceRefresh)
        {
            // Freshness is decided by the single afspraak endpoint, while the builder also pulls
            // that afspraak's taken list.
            return ObjectCache.GetAndFetchLatest(
                    Connectivity,
                    AfspraakEndpoint(afspraak).FetchLatest(forceRefresh),
                    type => GetAfspraakWithTaken(type, afspraak)
                );
        }

        public IObservable<Unit> VerantwoordAfspraak(Afspraak afspraak, Action<Unit> onCompleted)
        {
            // A server-supplied Verantwoorden link wins; otherwise the URI is built, e.g. account
            // Id 7 and afspraak Id 42 give /api/medewerkers/7/afspraken/42/verantwoorden.
            var url = afspraak.Links.Verantwoorden ?? DefaultVerantwoordenUri(ActiveUserAccount, afspraak);

            // onCompleted runs on the main thread after the proxy call and before the cache
            // update. The cache copies VerantwoordOp from this same instance, so the caller must
            // have set it beforehand.
            return Observable.FromAsync(() => agenda.VerantwoordAfspraak(url)).DoOnMainThread(onCompleted)
                .SelectMany(_ => { return MergeAfspraakVerantwoordOpToCache(afspraak); });
        }

        public Task<IList<Afspraak>> GetGerelateerdeAfspraken(Afspraak afspraak)
            => agenda.GetGerelateerdeAfspraken(afspraak.Links.GerelateerdeAfspraken).Select(t => (IList<Afspraak>) t.Items);

        public Task<Unit> RegistratiesOvernemen(Afspraak from, Afspraak to) =>
            agenda.RegistratiesOvernemen(to.Links.Overnemen, from);

        public IObservable<Unit> DeleteAfspraak(Afspraak afspraak) =>
                Observable.FromAsync(() => agenda.DeleteAfspraak(afspraak.Links.Self))
                    .SelectMany(_ => DeleteAfspraakFromCache(afspraak));

        public IObservable<Taak> CreateTaak(Afspraak afspraak, TaakType type, string inhoud)
        {
            // Id and the Self link are unknown until the POST response fills them in.
            var taak = new Taak
            {
                Type = type,
                Inhoud = inhoud,
                AfspraakId = afspraak.Id
            };

            // The response is observed on the main thread scheduler, so the change to
            // afspraak.TakenInternal and the start of the cache merge happen there.
            return Observable
                .FromAsync(() => agenda.PostTaak(TakenForAfspraakEndpoint(afspraak).Uri, taak))
                .ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(response =>
                {
                    // Item1 of the response is used as the new Id and Item2 as the Self link.
                    taak.Id = response.Item1;
                    taak.Links.Self = response.Item2;
                    afspraak.TakenInternal.Add(taak);

                    return MergeTaakToCache(afspraak, taak).Select(_ => taak);
                });
        }

        public IObservable<Unit> UpdateTaak(Afspraak afspraak, Taak taak, TaakType type, string inhoud)
        {
            var uri = TaakSelfUri(taak);
            // The PUT sends a clone, so if it fails the original taak keeps its old Type and
            // Inhoud.
            var taakClone = (Taak)taak.Clone();
            taakClone.Type = type;
            taakClone.Inhoud = inhoud;

            return Observable.FromAsync(() => agenda.PutTaak(uri, taakClone)).ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(_ =>
                {
                    taak.Type = type;
                    taak.Inhoud = inhoud;

                    // Only after the server accepts the change is the in-memory taak updated and
                    // merged into the afspraak's list.
                    taak.MergeWith(afspraak.TakenInternal, includeExternalData: true);

                    return MergeTaakToCache(afspraak, taak);
                });
        }

        public IObservable<Unit> DeleteTaak(Afspraak afspraak, Taak taak)
        {
            var uri = TaakSelfUri(taak);
            // Unlike create and update, there is no ObserveOn, so the removal from TakenInternal
            // runs on whichever thread the proxy call completes on.
            return Observable.FromAsync(() => agenda.DeleteTaak(uri))
                .SelectMany(_ =>
                {
                    afspraak.TakenInternal.Remove(taak);
                    return DeleteTaakFromCache(afspraak, taak);
                });
        }

        public IObservable<Afspraak> CreateAfspraak(Period period, IEnumerable<Deelname> deelnames, string inhoud, IEnumerable<string> locaties, string onderwerp) =>
            Observable.FromAsync(async () => await agenda.PostAfspraak(AfsprakenBaseUri(accounts.ActiveUserAccount.Id), new Afspraak(period, deelnames, inhoud, locaties, onderwerp)))
            .Select(response => EndPoint(response.Item2, agenda.GetAfspraak))
            .SelectMany(afspraakEndpoint => ObjectCache.Fetch(afspraakEndpoint))
            .SelectMany(afspraak =>
                MergeAfspraakToCache(afspraak).Select(__ => afspraak));

        public IObservable<Unit> WijzigingGelezen(Afspraak afspraak) =>
            Observable.FromAsync(() => agenda.WijzigingGelezen(DefaultWijzigingGelezenUri(afspraak)));

        /// <summary>
        /// Pure string builders; e.g. persoonId 7 gives /api/medewerkers/7/afspraken.
        /// </summary>
        internal static string AfsprakenBaseUri(int persoonId) => $"/api/medewerkers/{persoonId}/afspraken";

        internal static string DefaultAfsprakenUri(UserAccount userAccount, DateTime begin, DateTime end) =>
            AfsprakenBaseUri(userAccount.Id) + "?begin=" + begin.ToZenDateString() + "&einde=" + end.ToZenDateString() + "&status=actief";

        internal static string DefaultTaakSelfUri(UserAccount userAccount, Taak taak) =>
            $"/api/medewerkers/{userAccount.Id}/taken/{taak.Id}";

        internal static string DefaultTakenUri(UserAccount userAccount, DateTime begin, DateTime end) =>
            $"{AfsprakenBaseUri(userAccount.Id)}/taken?begin={begin.ToZenDateString()}&einde={end.ToZenDateString()}&persoonId={userAccount.Id}&status=alle";

        internal static string DefaultAfspraakUri(UserAccount userAccount, Afspraak afspraak) =>
            $"{AfsprakenBaseUri(userAccount.Id)}/{afspraak.Id}";

        internal static string DefaultTakenForAfspraakUri(UserAccount userAccount, Afspraak afspraak) =>
            $"{DefaultAfspraakUri(userAccount, afspraak)}/taken";

        internal static string DefaultVerantwoordenUri(UserAccount userAccount, Afspraak afspraak) =>
            $"{DefaultAfspraakUri(userAccount, afspraak)}/verantwoorden";

        internal static string DefaultPersoonAfsprakenUri(Persoon persoon, DateTime begin, DateTime end) =>
            persoon.Links.Afspraken + "?begin=" + begin.ToZenDateString() + "&einde=" + end.ToZenDateString() + "&status=actief";

        internal static string DefaultPersoonTakenUri(Persoon persoon, DateTime begin, DateTime end) =>
            $"{persoon.Links.Taken}?begin={begin.ToZenDateString()}&einde={end.ToZenDateString()}&persoonId={persoon.Id}&status=alle";

        /// <summary>
        /// A server Self link is preferred over the URI built for the active account.
        /// </summary>
        internal string TaakSelfUri(Taak taak) => taak.Links.Self ?? DefaultTaakSelfUri(ActiveUserAccount, taak);

        internal string DefaultAgendaWijzigingenUri()
        {
            // The wijzigingen window is two business days from now; GetAgendaWijzigingen uses the
            // same window to decide whether to read fresh data.
            var period = Period.CreatePeriodInBusinessDays(Utils.Services.AppDateTime.Now, 2);
            return $"/api/medewerkers/{ActiveUserAccount.Id}/afspraken/wijzigingen?begin={period.Begin.ToZenDateString()}&einde={period.End.ToZenDateString()}";
        }

        internal string DefaultWijzigingGelezenUri(Afspraak afspraak) =>
            $"/api/medewerkers/{ActiveUserAccount.Id}/afspraken/wijzigingen/{afspraak.Id}";

        internal List<Endpoint<ZenApiList<Afspraak>>> WeekEndpoints(Afspraak afspraak) =>
            afspraak.Period.Begin.DetermineWeeks(afspraak.Period.End)
            .Select(Period.CreateWeekStartingMonday)
            .Select((weekPeriod) => AfsprakenEndpoint(weekPeriod))
            .ToList();

        internal Endpoint<ZenApiList<Afspraak>> AfsprakenEndpoint(Period week) =>
            EndPoint(DefaultAfsprakenUri(ActiveUserAccount, week.Begin, week.End), agenda.GetAfspraken);

        internal Endpoint<ZenApiList<Afspraak>> PersoonAfsprakenEndpoint(Persoon persoon, Period period) =>
            EndPoint(DefaultPersoonAfsprakenUri(persoon, period.Begin, period.End), agenda.GetAfspraken, DataRefresh.Fast);

        internal Endpoint<Afspraak> AfspraakEndpoint(Afspraak afspraak) =>
            EndPoint(afspraak.Links.Self ?? DefaultAfspraakUri(ActiveUserAccount, afspraak), agenda.GetAfspraak);

        internal Endpoint<ZenApiList<Taak>> TakenEndpoint(Period week) =>
            EndPoint(DefaultTakenUri(ActiveUserAccount, week.Begin, week.End), agenda.GetTaken);

        internal Endpoint<ZenApiList<Taak>> TakenForAfspraakEndpoint(Afspraak afspraak) =>
            EndPoint(afspraak.Links.Taken ?? DefaultTakenForAfspraakUri(ActiveUserAccount, afspraak), agenda.GetAfspraakTaken);

        internal Endpoint<ZenApiList<Taak>> PersoonTakenEndpoint(Persoon persoon, Period period) =>
            EndPoint(DefaultPersoonTakenUri(persoon, period.Begin, period.End), agenda.GetTaken, DataRefresh.Fast);

        internal Endpoint<ZenApiList<AfspraakWijziging>> WijzigingenEndpoint() =>
            EndPoint(DefaultAgendaWijzigingenUri(), agenda.AgendaWijzigingen);

        private static Func<ZenApiList<Afspraak>, ZenApiList<Afspraak>> UpdateVerantwoordOpWith(Afspraak afspraak) =>
        (cacheList) =>
        {
            cacheList.Items.EditItem(afspraak,
                toEdit => toEdit.VerantwoordOp = afspraak.VerantwoordOp);

            return cacheList;
        };

        private static Func<ZenApiList<Taak>, ZenApiList<Taak>> CreateorUpdateTaakWith(Taak taak) => (cacheList) =>
        {
            // The taak is inserted or its properties are copied onto the cached copy. TotalCount
            // is then reset to Items.Count so it matches after an insert.
            cacheList.Items.CreateOrEditItem(taak, cachedTaak => taak.CopyProperties(cachedTaak, true));
            cacheList.TotalCount = cacheList.Items.Count;

            return cacheList;
        };

        private static IList<Afspraak> MergeTakenWithAfspraken(IList<Afspraak> newAfspraken, IEnumerable<Taak> newTaken)
        {
            foreach (var taak in newTaken)
            {
                var afspraak = newAfspraken.FirstOrDefault(a => a.Id == taak.AfspraakId);
                if (afspraak != null)
                {
                    taak.MergeWith(afspraak.TakenInternal, includeExternalData: false);
                }
            }

            return newAfspraken;
        }

        private static AfspraakWijziging CopyAfspraakEntityDataToOudAndNiew(
            AfspraakWijziging wijziging)
        {
            // AfspraakId is part of the Self link, but it does not match the afspraakId within the Oud and Nieuw properties.
            if (wijziging.Links.Self != null)
            {
                var selfId = wijziging.Links.Self.StripIntFromLastSegment();
                if (wijziging.Oud != null)
                {
                    wijziging.Oud.Id = selfId;
                }

                if (wijziging.Nieuw != null)
                {
                    wijziging.Nieuw.Id = selfId;
                }
            }

            // The Afspraak link is used for proper identification and cache/memory representation, but it's not the same as the origional Afspraak link because they are two seperate items without a dedicated API endpoint
            if (wijziging.Links.Afspraak != null)
            {
                if (wijziging.Oud != null)
                {
                    wijziging.Oud.Links.Self = wijziging.Links.Afspraak;
                }

                if (wijziging.Nieuw != null)
                {
                    wijziging.Nieuw.Links.Self = wijziging.Links.Afspraak;
                }
            }

            return wijziging;
        }

        private IObservable<(IList<Afspraak> Items, IList<AfspraakWijziging> Wijzigingen)> AfsprakenTakenWijzigingen(GetType type, Period period) =>
              Observable.Zip(
                  ObjectCache.GetZenApiList(type, AfsprakenEndpoint(period)),
                  ObjectCache.GetZenApiList(type, TakenEndpoint(period)),
                  GetAgendaWijzigingen(type, period),
                  (afspraken, taken, wijzigingen) =>
                  {
                      foreach (var afspraak in afspraken) 
                      {
                        // Each afspraak takes the type of the first wijziging whose Nieuw or Oud
                        // compares equal with ==, or Geen when none does.
                        afspraak.WijzigingType =
                            wijzigingen.Where(w => w.Nieuw == afspraak || w.Oud == afspraak)
                                        .Select(w => w.WijzigingType())
                                        .DefaultIfEmpty(WijzigingType.Geen)
                                        .First();
                      }

                      return (MergeTakenWithAfspraken(afspraken, taken), wijzigingen);
                  });

        private IObservable<IList<AfspraakWijziging>> GetAgendaWijzigingen(GetType type, Period period)
        {
            var relevantPeriod = Period.CreatePeriodInBusinessDays(Utils.Services.AppDateTime.Now, 2);
            // Only a period overlapping the two-business-day window reads wijzigingen with the
            // requested GetType; any other period reads them with GetType.Cache.
            var wijzigingenCall = period.OverlapsWith(relevantPeriod)
                ? ObjectCache.GetZenApiList(type, WijzigingenEndpoint())
                : ObjectCache.GetZenApiList(Repos.GetType.Cache, WijzigingenEndpoint());

            // DefaultIfEmpty emits an empty list when the source completes without a value, so the
            // three-way Zip above still gets its third input.
            return wijzigingenCall.Select(items =>
                                    items.Select(CopyAfspraakEntityDataToOudAndNiew).ToList()
                                )
                                 .DefaultIfEmpty(new System.Collections.Generic.List<AfspraakWijziging>());
        }

        private IObservable<Afspraak> GetAfspraakWithTaken(GetType type, Afspraak afspraak) =>
                    Observable.Zip(
                        ObjectCache.Get(type, AfspraakEndpoint(afspraak)),
                        ObjectCache.GetZenApiList(type, TakenForAfspraakEndpoint(afspraak)),
                        (updatedAfspraak, updatedTaken) =>
                        {
                            updatedTaken.MergeWith(updatedAfspraak.TakenInternal, false, includeExternalData: true);

                            return updatedAfspraak;
                        }
                    );

        private IObservable<Unit> MergeAfspraakVerantwoordOpToCache(Afspraak afspraak)
        {
            // Only the week containing Begin is edited, whereas create and delete touch every week
            // the afspraak spans.
            var afspraakWeek = Period.CreateWeekStartingMonday(afspraak.Begin);

            // Stores the individual afspraak and patches its week list in parallel; errors from
            // either write go to the Catch handler.
            return Observable
                     .Merge(
                         ObjectCache.InsertObject(AfspraakEndpoint(afspraak), afspraak),
                         ObjectCache.EditItem(AfsprakenEndpoint(afspraakWeek), UpdateVerantwoordOpWith(afspraak))
                     )
                     .Catch(ObservableErrorExtensions.DefaultProviderCacheOnError<Unit>());
        }

        private IObservable<Unit> DeleteAfspraakFromCache(Afspraak afspraak)
        {
            var weekEndpoints = WeekEndpoints(afspraak);
            // ToList waits until every week edit has finished, then ToUnit reduces the result to
            // one value.
            var deleteAfspraakInWeekForEndpoints = weekEndpoints.ToObservable().SelectMany(
                     weekEndpoint => ObjectCache.EditItem(weekEndpoint,
                                        IBlobCacheExtensions.RemoveFromZenApiList(afspraak))
                     ).ToList().ToUnit();
            // Removes the single cached afspraak under its Self link.
            var deleteAfspraakForEndpoints = ObjectCache.InvalidateObject<Afspraak>(afspraak.Links.Self);

            // CombineLatest emits once both the week edits and the invalidation have produced a
            // value.
            return Observable.CombineLatest(deleteAfspraakInWeekForEndpoints, deleteAfspraakForEndpoints)
                                .ToUnit();
        }

        private IObservable<Unit> MergeTaakToCache(Afspraak afspraak, Taak taak)
        {
            // The week is chosen from Begin, matching the week lists the reads request for the
            // active account.
            var afspraakWeek = Period.CreateWeekStartingMonday(afspraak.Begin);

            // The same taak is upserted into both the per-afspraak taken list and the week's taken
            // list.
            return Observable
                     .Merge(
                         ObjectCache.EditItem(TakenForAfspraakEndpoint(afspraak), CreateorUpdateTaakWith(taak)),
                         ObjectCache.EditItem(TakenEndpoint(afspraakWeek), CreateorUpdateTaakWith(taak))
                     )
                     .Catch(ObservableErrorExtensions.DefaultProviderCacheOnError<Unit>());
        }

        private IObservable<Unit> DeleteTaakFromCache(Afspraak afspraak, Taak taak)
        {
            var afspraakWeek = Period.CreateWeekStartingMonday(afspraak.Begin);

            // Mirrors MergeTaakToCache, removing the taak from the same two lists.
            return Observable
                     .Merge(
                        ObjectCache.EditItem(TakenForAfspraakEndpoint(afspraak),
                            IBlobCacheExtensions.RemoveFromZenApiList(taak)),
                         ObjectCache.EditItem(TakenEndpoint(afspraakWeek),
                            IBlobCacheExtensions.RemoveFromZenApiList(taak))
                     )
                     .Catch(ObservableErrorExtensions.DefaultProviderCacheOnError<Unit>());
        }

        private IObservable<Unit> MergeAfspraakToCache(Afspraak afspraak)
        {
            var weekEndpoints = WeekEndpoints(afspraak);

            // Adds the afspraak to each week list it spans and emits a single value once all edits
            // are done.
            return weekEndpoints.ToObservable()
                 .SelectMany(
                     weekEndpoint => ObjectCache.EditItem(weekEndpoint,
                                        IBlobCacheExtensions.AddToZenApiList(afspraak))
                     ).ToList().ToUnit();
        }
    }
}
