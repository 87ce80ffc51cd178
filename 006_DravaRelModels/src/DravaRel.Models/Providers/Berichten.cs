/*
 * Wraps the message repository and keeps an in-memory tree of folders (`Map`) and their messages
 * in step with it. Repository results are moved onto the main-thread scheduler before any folder
 * or message is changed. `UpdateMappen` must run first: `PostvakIn`, `SetBerichtGelezen`,
 * `RemoveBericht` and `GetNewBericht` all look up folders in the list it fills. Message lists are
 * paged in blocks of `PageSize`, and read state is set locally first and rolled back if the server
 * call fails.
 */
using DravaRel.Models.Entities.Berichten;
using DravaRel.Models.Entities.Contacten;
using DravaRel.Models.Extensions;
using DravaRel.Models.Repos;
using DravaRel.Utils.Http.ServiceExceptions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DynamicData.Binding;
using ReactiveUI;
using Xamarin.Essentials;

namespace DravaRel.Models.Providers
{
    public class Berichten : IBerichten
    {
        /// <summary>
        /// Page size for every message query; a `LoadMore` with 30 messages held asks for messages
        /// 30 to 59.
        /// </summary>
        internal const int PageSize = 30;

        private readonly IBerichtenRepo berichtenRepo;
        private readonly ObservableCollectionExtended<Map> mappen = new ObservableCollectionExtended<Map>();

        public Berichten(IBerichtenRepo berichtenRepo)
        {
            this.berichtenRepo = berichtenRepo ?? throw new ArgumentNullException(nameof(berichtenRepo));
        }

        /// <summary>
        /// Each access wraps the same backing list, so callers see later merges but cannot change
        /// it.
        /// </summary>
        public ReadOnlyObservableCollection<Map> Mappen => new ReadOnlyObservableCollection<Map>(mappen);

        /// <summary>
        /// Null until `UpdateMappen` has loaded a folder whose Id is 1.
        /// </summary>
        public Map? PostvakIn => mappen?.FirstOrDefault(m => m.Id == 1);

        public IObservable<Unit> UpdateMappen(bool forceRefresh = false) =>
            berichtenRepo.GetMappen(forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(MergeMappen);

        public IObservable<Unit> ExtendMapWithBerichten(Map map, BerichtenUpdate update)
        {
            return GetBerichtenFetchParams(map, update)
                .SelectMany(parameters =>
                    berichtenRepo.GetBerichten(map, parameters.Query, parameters.UseCache)
                        .Select(result => (parameters, result)))
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(t =>
                {
                    // The repository result unpacks into the server-side total and the page of raw
                    // messages.
                    var (parameters, (totalCount, allBerichten)) = t;
                    var berichten = allBerichten.Select(bb => new Bericht(bb));

                    var isAppend = parameters.Query.Skip != 0;

                    map.TotalCount = totalCount;

                    // A merge is always needed when appending a later page. On a first-page
                    // refresh it is skipped when the new page matches the first `Top` held
                    // messages on `IsGelezen` position by position.
                    var doMerge =
                        parameters.Query.Skip != 0 ||
                        !berichten.SequenceEqual(map.BerichtenInternal.Take(parameters.Query.Top!.Value),
                            (x, y) => x.IsGelezen == y.IsGelezen);

                    if (doMerge)
                    {
                        // For `LoadMore`, change notifications are suspended until the merge ends;
                        // `Disposable.Empty` lets the same using block serve the other update
                        // kinds.
                        using (update == BerichtenUpdate.LoadMore ? map.BerichtenInternal.SuspendNotifications() : Disposable.Empty)
                        {
                            berichten.MergeWith(map.BerichtenInternal, isAppend, false);
                        }
                    }

                    return Unit.Default;
                })
                .DefaultIfEmpty();
        }

        public IObservable<Unit> ExtendBerichtWithDetails(Bericht bericht, bool forceRefresh = false) =>
            berichtenRepo.GetBericht(bericht, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(b => b.CopyProperties(bericht, true));

        public IObservable<Unit> ExtendBerichtWithBijlagen(Bericht bericht, bool forceRefresh = false) =>
            berichtenRepo.GetBijlagen(bericht, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(bijlagen =>
                {
                    // Fetched attachments are merged into the message's list. Each attachment then
                    // gets its thumbnail on the task pool, so the result emits one Unit per loaded
                    // thumbnail.
                    bijlagen.MergeWith(bericht.BijlagenInternal, false, false);
                    return bericht.BijlagenInternal.ToObservable(RxApp.TaskpoolScheduler);
                })
                .SelectMany(bijlage => ExtendBijlageWithThumb(bijlage, forceRefresh));

        public IObservable<Unit> SetBerichtGelezen(Bericht bericht) =>
            Observable.If(() => !bericht.IsGelezen, Observable.Defer(() =>
            {
                bericht.IsGelezen = true;

                // Requires the message's folder to be in `mappen`; otherwise the decrement on the
                // next line dereferences null.
                var map = mappen.FirstOrDefault(m => m.Id == bericht.MapId)!;
                map.AantalOngelezen--;

                return berichtenRepo.UpdateBericht(map, bericht)
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .Catch<Unit, ServiceException>(serviceException =>
                    {
                        // Only a `ServiceException` undoes the optimistic read flag and unread
                        // count before being rethrown.
                        bericht.IsGelezen = false;
                        map.AantalOngelezen++;
                        return Observable.Throw<Unit>(serviceException);
                    });
            }));

        public IObservable<Unit> RemoveBericht(Bericht bericht)
        {
            // The folder lookup runs when this method is called, not on subscription; `First`
            // throws if the folder is not loaded.
            var huidigeMap = mappen.First(map => map.Id == bericht.MapId);
            // Passes, as `isVerwijderdItem`, whether the folder's top-level ancestor has Id 3.
            var isVerwijderdItem = GetMainMap(huidigeMap).Id == 3;
            return berichtenRepo.DeleteBericht(bericht, huidigeMap, isVerwijderdItem)
                .DoOnMainThread(_ =>
                {
                    // Counts and the list change only after the repository reports success, on the
                    // main thread.
                    huidigeMap.TotalCount = huidigeMap.TotalCount - 1;
                    if (!bericht.IsGelezen)
                    {
                        huidigeMap.AantalOngelezen--;
                    }
                    huidigeMap.BerichtenInternal.RemoveWhere(b => bericht.Id == b.Id);
                });
        }

        public IObservable<Unit> SendBericht(string onderwerp, IEnumerable<IContact> ontvangers, string inhoud, IEnumerable<Bestand> bestanden) =>
            berichtenRepo.PostBericht(new Bericht(onderwerp, ontvangers, inhoud, bestanden));

        public IObservable<double> DownloadBijlage(Bijlage bijlage) =>
            berichtenRepo.DownloadBijlage(bijlage).DoOnMainThread(x => bijlage.IsDownloaded = x >= 1);

        public Task OpenBijlage(Bijlage bijlage) => berichtenRepo.OpenBijlage(bijlage);

        public IObservable<BestandResponse> UploadBestand(FileResult bestand) =>
            berichtenRepo.UploadBestand(bestand);

        public IObservable<Unit> Housekeep(TimeSpan daysToKeepAttachments) =>
            berichtenRepo.Housekeep(daysToKeepAttachments).ToUnit();

        public IObservable<Bericht> GetNewBericht(int berichtId) =>
            UpdateMappen()
                .LastOrDefaultAsync()
                .SelectMany(_ => ExtendMapWithBerichten(PostvakIn!, BerichtenUpdate.ForceRefresh))
                .LastOrDefaultAsync()
                .SelectMany(_ => PostvakIn!.BerichtenInternal
                    .Where(b => b.Id == berichtId)
                    .ToObservable());

        public IObservable<Handtekening> GetSignature(bool forceRefresh = false) =>
            berichtenRepo.GetSignature(forceRefresh);

        internal static IObservable<(BerichtenQuery Query, bool UseCache)> GetBerichtenFetchParams(Map map, BerichtenUpdate update)
        {
            return Observable.Defer(() =>
            {
                var skip = map.BerichtenInternal.Count;
                // True once every message counted by `TotalCount` is held; with 75 of 75 loaded,
                // `LoadMore` emits nothing, and with 30 of 75 it queries skip 30, take 30.
                var hasMoreToFetch = skip >= map.TotalCount;

                var newAlleBerichtenQuery = new BerichtenQuery(skip, PageSize);

                switch (update)
                {
                    case BerichtenUpdate.LoadMore:
                        return hasMoreToFetch
                            ? Observable.Empty<(BerichtenQuery, bool)>()
                            : Observable.Return((newAlleBerichtenQuery, false));

                    // Every other update restarts at the first page; the second flag is true only
                    // for `ForceRefresh`.
                    default:
                        return Observable.Return((
                            new BerichtenQuery(0, PageSize), update == BerichtenUpdate.ForceRefresh
                        ));
                }
            });
        }

        private IObservable<Unit> ExtendBijlageWithThumb(Bijlage bijlage, bool forceRefresh = false) =>
            berichtenRepo.GetThumb(bijlage, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(t => bijlage.Thumb = t)
                .Select(_ => Unit.Default);

        /// <summary>
        /// Rebuilds the folder list as top-level folders ordered by Id, each followed depth-first
        /// by its submaps in input order. For example, 1, 5 (parent 1), 7 (parent 5) and 2 give 1,
        /// 5, 7, 2. A folder whose parent is missing from the input is left out.
        /// </summary>
        private Unit MergeMappen(IList<Map> allMappen)
        {
            allMappen = allMappen.Select(ReuseExistingMap).ToList();

            var mainMappen = allMappen
                .Where(m => m.BovenliggendeId == 0)
                .OrderBy(m => m.Id);

            // Flatten each map together with all of its submaps
            IEnumerable<Map> WithSubmappen(Map map) =>
                allMappen
                    .Where(m => map.Id == m.BovenliggendeId)
                    .SelectMany(WithSubmappen)
                    .Prepend(map);

            var result = mainMappen
                .SelectMany(WithSubmappen)
                .ToList();

            // Clear and `AddRange` happen while notifications are suspended, so observers never
            // see the empty list in between.
            using (mappen.SuspendNotifications())
            {
                mappen.Clear();
                mappen.AddRange(result);
            }

            return Unit.Default;
        }

        /// <summary>
        /// Walks up the parent chain recursively; throws if any parent is not in `mappen`.
        /// </summary>
        private Map GetMainMap(Map map)
        {
            if (map.BovenliggendeId == 0) return map;

            var parentMap = mappen.First(pm => pm.Id == map.BovenliggendeId);

            return GetMainMap(parentMap);
        }

        private Map ReuseExistingMap(Map map)
        {
            // Returning the instance already in the list keeps references held to it valid across
            // refreshes.
            var existingMap = mappen.FirstOrDefault(m => m == map);
            if (existingMap == null) return map;

            // Copy the more detailed properties
            map.CopyProperties(existingMap, false);
            return existingMap;
        }
    }
}
