/*
 * Reads and writes messages, folders, attachments, thumbnails and a signature through a proxy,
 * with an object cache in front of most reads. Reads go through endpoints that pair a cache key
 * URI with a proxy fetch function. Writes call the proxy first and patch the cache only after that
 * call completes. Deleting a message rewrites the cached pages of its folder list so that later
 * items shift up one place. Attachments are downloaded to local files, resuming from the bytes
 * already on disk, and Housekeep deletes downloaded files older than a given age.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using Xamarin.Essentials;

using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Berichten;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Models.Repos.Links;
using DravaRel.Utils;
using DravaRel.Utils.Http;
using DravaRel.Utils.Services;

namespace DravaRel.Models.Repos
{
    public class BerichtenRepo : BaseRepo, IBerichtenRepo
    {
        private readonly IBerichtenProxy berichtenProxy;
        private readonly IFileHelper fileHelper;
        /// <summary>
        /// GetMappen keeps only folders at depth 0, 1 and 2; the same value is also passed to the
        /// proxy's MoveBericht.
        /// </summary>
        private const int MaxMappenDepth = 3;

        public BerichtenRepo(IConnectivity connectivity, IObjectCache objectCache, IBerichtenProxy berichtenProxy,
            IFileHelper fileHelper) :
            base(connectivity, objectCache)
        {
            this.berichtenProxy = berichtenProxy ?? throw new ArgumentNullException(nameof(berichtenProxy));
            this.fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
        }

        /// <summary>
        /// Emits the folder list from the cache and then the fetched one. The fetch flattens every
        /// emitted folder list into one list and emits nothing when that list is empty.
        /// </summary>
        public IObservable<IList<Map>> GetMappen(bool forceRefresh = false)
        {
            return ObjectCache.GetAndFetchLatest(Connectivity,
                       RootMappenEndpoint().FetchLatest(forceRefresh),
                       type => GetMappen(type, RootMappenEndpoint())
                               .SelectMany(mappen => mappen)
                               .ToList()
                               .Where(mappen => mappen.Count > 0)
                   );
        }

        /// <summary>
        /// Cached under the message's self link; forceRefresh selects the fetch mode given to Get.
        /// </summary>
        public IObservable<Bericht> GetBericht(Bericht bericht, bool forceRefresh = false) =>
            Get(BerichtEndpoint(bericht),
                RepoExtensions.GetAndFetch(forceRefresh));

        /// <summary>
        /// The three cache updates run only after the PUT completes, so a failed PUT leaves the
        /// cache as it was. The merged updates run together, and LastOrDefaultAsync reduces them to
        /// one Unit once all have completed.
        /// </summary>
        public IObservable<Unit> UpdateBericht(Map map, Bericht bericht) =>
            Observable
                .FromAsync(() => berichtenProxy.PutBericht(bericht.Links.Self, bericht))
                .SelectMany(_ =>
                    Observable.Merge(
                        ObjectCache.InsertObject(BerichtEndpoint(bericht), bericht),
                        MergeBerichtToCachedBerichten(new BerichtBase(bericht)),
                        MergeMapToCachedMappen(map)
                    ).LastOrDefaultAsync());

        /// <summary>
        /// fixCache is only built here; it is subscribed after the proxy call succeeds.
        /// </summary>
        public IObservable<Unit> DeleteBericht(Bericht bericht, Map map, bool permanent)
        {
            IObservable<Unit> fixCache = ObjectCache.GetAllObjects<ZenApiList<BerichtBase>>()
                                                    .SelectMany(allPages =>
                                                    {
                                                        // Rebuilt pages hold at most this many items each.
                                                        const int pageSize = 30;

                                                        // Only cached pages whose self link starts with the
                                                        // folder's berichten link are used. Skip is read
                                                        // from the link's query; for example
                                                        // "...&skip=60&..." yields 60. BerichtenEndpoint
                                                        // always writes a skip parameter into these links.
                                                        List<(int skip, ZenApiList<BerichtBase> list)> pages = allPages
                                                            .Where(berichten => berichten.Links.Self.StartsWith(map.Links.Berichten))
                                                            .Select(page =>
                                                            {
                                                                var skipRegex = new Regex("skip=(\\d+)", RegexOptions.Compiled | RegexOptions.IgnoreCase);
                                                                var skipMatch = skipRegex.Match(page.Links.Self);
                                                                return (skip: int.Parse(skipMatch.Groups[1].Value), list: page);
                                                            })
                                                            .ToList();

                                                        // The deleted message is expected to sit in one of
                                                        // the cached pages of this folder. If it does not,
                                                        // First throws and the returned observable fails.
                                                        var thisPage = pages.First(t => t.list.Items.Any(b => b.Id == bericht.Id));
                                                        // Pages are split on whether their skip is at least
                                                        // the skip of the page that holds the message. The
                                                        // first part is used as that page and every page
                                                        // after it; the second part is used as the earlier
                                                        // pages.
                                                        var (pagesAfterwards, previousPages) = pages.Split(t => thisPage.skip <= t.skip);

                                                        IObservable<Unit> lowerTotalCount = Observable.Merge(previousPages.Select(o =>
                                                        {
                                                            var (_, zenList) = o;
                                                            // Earlier pages keep their items, and only their
                                                            // total drops by one. The cached object is changed
                                                            // in place and then written back under its own link.
                                                            zenList.TotalCount--;
                                                            return ObjectCache.InsertObject(zenList.Links.Self, zenList);
                                                        }));

                                                        IObservable<Unit> pageLinksInvalidation = Observable
                                                                                                  .Merge(pagesAfterwards.Select(t => ObjectCache.Invalidate(t.list.Links.Self)))
                                                                                                  .LastOrDefaultAsync();
                                                        // All items from the message's page onward are taken
                                                        // in skip order, without the deleted message, then
                                                        // numbered and cut into blocks of 30. For example,
                                                        // with cached pages at skip 30 and 60 holding 30
                                                        // items each, 59 items remain: block 0 holds 30 and
                                                        // block 1 holds 29.
                                                        IEnumerable<IGrouping<int, (int Index, BerichtBase Value)>> groupedBerichten = pagesAfterwards.OrderBy(p => p.skip)
                                                                        .SelectMany(p => p.list.Items)
                                                                        .Where(b => b.Id != bericht.Id)
                                                                        .Select((BerichtBase x, int i) => (Index: i, Value: x))
                                                                        .GroupBy(x => x.Index / pageSize);

                                                        IObservable<Unit> invalidatePagesForNewItems = Observable.Merge(groupedBerichten.Select(newPage =>
                                                        {
                                                            // A block's skip counts from the deleting page: in
                                                            // the example above, block 1 gets 1*30+30 = 60. The
                                                            // URI uses the block's own size as top, so a short
                                                            // last block gets top=29.
                                                            int skip = newPage.Key * pageSize + thisPage.skip;
                                                            string uri = BerichtenEndpoint(map,
                                                                                new BerichtenQuery(skip, newPage.Count())).Uri;
                                                            // The total is taken from the page that held the
                                                            // message, minus the deleted one.
                                                            return ObjectCache.InsertObject(uri, new ZenApiList<BerichtBase>(newPage.Select(p => p.Value).ToList())
                                                                              {
                                                                                  TotalCount = thisPage.list.TotalCount - 1,
                                                                                  Links = new ZenApiListLinks{Self = uri}
                                                                              });
                                                        }))
                                                                                                          .LastOrDefaultAsync();

                                                        // Invalidation must finish before the rebuilt pages
                                                        // are inserted, because they can reuse the same URIs
                                                        // and would otherwise be removed. Concat enforces
                                                        // that order, and the result is reduced to a single
                                                        // Unit.
                                                        return Observable.LastOrDefaultAsync(
                                                            pageLinksInvalidation
                                                                .Concat(Observable.Merge(invalidatePagesForNewItems, lowerTotalCount))
                                                        );
                                                    });

            // permanent chooses deleting over moving; either way the cache is fixed only after the
            // proxy call returns.
            return Observable.FromAsync(() => permanent ? berichtenProxy.DeleteBericht(bericht) : berichtenProxy.MoveBericht(bericht, MaxMappenDepth))
                             .SelectMany(_ => fixCache);
        }

        /// <summary>
        /// Returns a (total count, items) tuple for one page of a folder's messages.
        /// </summary>
        public IObservable<(int, IList<BerichtBase>)> GetBerichten(Map map, BerichtenQuery query, bool forceRefresh = false)
        {
            FetchLatestEndpoint<ZenApiList<BerichtBase>> endpoint = BerichtenEndpoint(map, query)
                .FetchLatest(forceRefresh);
            // DefaultIfEmpty turns a cache miss into a null cached value, so the fetch still runs.
            IObservable<ZenApiList<BerichtBase>> observable = ObjectCache.GetObjectSafe(endpoint)
                                                                         .DefaultIfEmpty()
                                                                         .SelectMany(cached =>
                                                                         {
                                                                             IObservable<ZenApiList<BerichtBase>> newObservable =
                                                                                 ObjectCache.FetchLatest(endpoint)
                                                                                            .SelectMany(fetched =>
                                                                                            {
                                                                                                // When the first page changed, later cached pages of
                                                                                                // this folder are invalidated before the fetched
                                                                                                // page is emitted, so their offsets are not stale.
                                                                                                return (ShouldInvalidatePages(cached, fetched, query)
                                                                                                    ? InvalidatePages(map, query.Top.Value, cached.TotalCount)
                                                                                                    : Observable.Return(Unit.Default))
                                                                                                                .SelectMany(_ => Observable.Return(fetched));
                                                                                            });

                                                                             // Emits the cached page first if there is one, then
                                                                             // the fetched page if the device is connected. When
                                                                             // offline with no cache, nothing is emitted. Both
                                                                             // conditions are checked at subscription time.
                                                                             return Observable.Concat(
                                                                                 Observable.If(() => cached != null,
                                                                                     Observable.Return(cached)),
                                                                                 Observable.If(() => Connectivity.IsConnected,
                                                                                     newObservable));
                                                                         });

            // Each emission becomes a tuple of the list's TotalCount and its items.
            return observable.Select(a => (a.TotalCount, (IList<BerichtBase>) a.Items));
        }

        /// <summary>
        /// Posts to a fixed path and does not touch the cache.
        /// </summary>
        public IObservable<Unit> PostBericht(Bericht bericht)
        {
            var uri = "/api/berichten/berichten";
            return Observable.FromAsync(() => berichtenProxy.PostBericht(uri, bericht));
        }

        /// <summary>
        /// Each attachment is marked as downloaded when its local file size equals its Grootte.
        /// </summary>
        public IObservable<IList<Bijlage>> GetBijlagen(Bericht bericht, bool forceRefresh = false) =>
            Get(BijlagenEndpoint(bericht), RepoExtensions.GetAndFetch(forceRefresh))
                .Select(zenList =>
                {
                    return zenList.Items.Select(b =>
                                  {
                                      b.IsDownloaded = IsDownloaded(b);
                                      return b;
                                  })
                                  .ToList();
                });

        /// <summary>
        /// Yields the first response, or the default value when the proxy returns none.
        /// </summary>
        public IObservable<BestandResponse> UploadBestand(FileResult bestand) =>
            Observable.FromAsync(() => berichtenProxy.UploadBestand("/api/bestanden", bestand))
                      .Select(bestanden => bestanden.FirstOrDefault());

        public IObservable<byte[]> GetThumb(Bijlage bijlage, bool forceRefresh = false) =>
            Get(ThumbEndpoint(bijlage), RepoExtensions.GetAndFetch(forceRefresh));

        /// <summary>
        /// Resumes a download: the size of the existing file is sent as the starting offset, and
        /// the new bytes are written to the same file.
        /// </summary>
        public IObservable<double> DownloadBijlage(Bijlage bijlage)
        {
            IFile file = GetDownloadFile(bijlage);
            const int bufferSize = 4096;
            // A missing file counts as 0 bytes, so the whole attachment is fetched.
            long existingSize = file.GetFileSize() ?? 0;

            IObservable<int> downloadedObservable =
                berichtenProxy.DownloadBijlage(bijlage.Links.Download, existingSize)
                              .WriteToFile(() => file.GetFileStream(bufferSize))
                              .Select(written => written.Length);

            // If the file already has the full size, 1.0 is emitted without a network call.
            // Otherwise progress is computed from the bytes already on disk plus the bytes
            // written.
            return Observable.If(() => existingSize == bijlage.Grootte, Observable.Return(1d),
                downloadedObservable.CalculateProgress((int) existingSize, bijlage.Grootte));
        }

        /// <summary>
        /// Opens the local file by name; whether the download is complete is not checked here.
        /// </summary>
        public Task OpenBijlage(Bijlage bijlage) =>
            fileHelper.OpenFile(GetDownloadFile(bijlage).FileName);

        /// <summary>
        /// Defer rescans the download directory on each subscription. A file is deleted once its
        /// creation time plus the keep period is earlier than the current UTC time. Do runs before
        /// Select, so each name is emitted after its file is deleted.
        /// </summary>
        public IObservable<string> Housekeep(TimeSpan daysToKeepAttachments) =>
            Observable.Defer(() => fileHelper.GetFiles(FileHelper.DownloadDirectory)
                                             .Where(file => file.CreationTimeUtc + daysToKeepAttachments <
                                                            AppDateTime.Now.ToUniversalTime())
                                             .ToObservable()
                                             .Do(file => file.Delete()))
                      .Select(file => file.FileName);

        public IObservable<Handtekening> GetSignature(bool forceRefresh = false) =>
            Get(SignatureEndpoint(), RepoExtensions.GetAndFetch(forceRefresh));

        /// <summary>
        /// Each endpoint pairs a cache key URI with the proxy fetch and a refresh rate.
        /// </summary>
        internal Endpoint<Bericht> BerichtEndpoint(Bericht bericht) =>
            EndPoint(bericht.Links.Self, berichtenProxy.GetBericht, DataRefresh.Normal);

        /// <summary>
        /// All four query values are part of the key, so each distinct query is cached separately.
        /// DeleteBericht and InvalidatePages rebuild keys with this format to reach the same
        /// entries.
        /// </summary>
        internal Endpoint<ZenApiList<BerichtBase>> BerichtenEndpoint(Map map, BerichtenQuery query) =>
            EndPoint($"{map.Links.Berichten}?top={query.Top}&skip={query.Skip}&trefwoorden={query.Trefwoorden}&gelezenStatus={query.Status}",
                berichtenProxy.GetBerichten, DataRefresh.Normal);

        /// <summary>
        /// Reuses an existing list's self link as the key so that exact cache entry can be edited.
        /// </summary>
        internal Endpoint<ZenApiList<BerichtBase>> BerichtenEndpoint(ZenApiList<BerichtBase> berichten) =>
            EndPoint(berichten.Links.Self, berichtenProxy.GetBerichten, DataRefresh.Normal);

        internal Endpoint<ZenApiList<Map>> RootMappenEndpoint() =>
            EndPoint("/api/berichten/mappen/alle", berichtenProxy.GetMappen, DataRefresh.Normal);

        internal Endpoint<ZenApiList<Bijlage>> BijlagenEndpoint(Bericht bericht) =>
            EndPoint(bericht.Links.Bijlagen, berichtenProxy.GetBijlagen, DataRefresh.Slow);

        internal Endpoint<byte[]> ThumbEndpoint(Bijlage bijlage) =>
            EndPoint(bijlage.Links.Thumb, berichtenProxy.GetThumb, DataRefresh.Slow);

        internal Endpoint<Handtekening> SignatureEndpoint() =>
            EndPoint("/api/berichten/handtekening", berichtenProxy.GetSignature, DataRefresh.Normal);

        /// <summary>
        /// Builds the editor passed to ObjectCache.EditItem. It applies the message's properties to
        /// the list entry through EditItem and returns the same list instance.
        /// </summary>
        private static Func<ZenApiList<BerichtBase>, ZenApiList<BerichtBase>> UpdateCachedBericht(BerichtBase bericht) =>
            cacheList =>
            {
                cacheList.Items.EditItem(bericht, toEdit => bericht.CopyProperties(toEdit, false));

                return cacheList;
            };

        private static Func<ZenApiList<Map>, ZenApiList<Map>> UpdateCachedMap(Map map) =>
            cacheList =>
            {
                cacheList.Items.EditItem(map
                                        , toEdit => map.CopyProperties(toEdit, false)
                                        );

                return cacheList;
            };

        /// <summary>
        /// True only for a first-page query (skip 0) when a cached copy exists and its items differ
        /// from the fetched items in content or order. For example, a new message at the top shifts
        /// every later page, so those pages must be invalidated.
        /// </summary>
        private static bool ShouldInvalidatePages<T>(ZenApiList<T> cached, ZenApiList<T> fetched, BerichtenQuery query)
        {
            bool hasLastItemInFetchedOnLastPage = cached != null && !cached.Items.SequenceEqual(fetched.Items);
            bool fetchingFirstPage = query.Skip == 0;

            return fetchingFirstPage && hasLastItemInFetchedOnLastPage;
        }

        /// <summary>
        /// Depth is computed in a single pass in list order: a folder without a parent in the list
        /// gets 0, otherwise its parent's depth plus 1. The depths are right only when parents come
        /// before their children. With MaxMappenDepth 3, a chain
        /// root→child→grandchild→great-grandchild keeps the first three folders and drops the
        /// fourth.
        /// </summary>
        private IObservable<IList<Map>> GetMappen(GetType type, Endpoint<ZenApiList<Map>> endpoint)
        {
            return ObjectCache.GetZenApiList(type, endpoint)
                              .Select(list =>
                              {
                                  foreach (var item in list)
                                  {
                                      var parent = list.FirstOrDefault(m => m.Id == item.BovenliggendeId);
                                      item.Depth = parent == null ? 0 : parent.Depth + 1;
                                  }

                                  var newList = list.Where(m => m.Depth < MaxMappenDepth).ToList();
                                  return newList;
                              });
        }

        private IObservable<Unit> InvalidatePages(Map map, int pageSize, int totalCount)
        {
            // Builds queries for every page after the first. For example, pageSize 30 and
            // totalCount 75 give skips 30 and 60. The range is lazy, and TakeWhile stops it at the
            // total.
            List<BerichtenQuery> pages = Enumerable.Range(0, int.MaxValue)
                                                   .Skip(1)
                                                   .Select(i => new BerichtenQuery(i * pageSize, pageSize))
                                                   .TakeWhile(q => q.Skip < totalCount)
                                                   .ToList();

            // TakeLast(1) with DefaultIfEmpty always yields one Unit, even when there are no later
            // pages. GetBerichten needs that one emission to pass the fetched page on.
            return Observable.Merge(pages.Select(page =>
                      {
                          Endpoint<ZenApiList<BerichtBase>> berichtenEndpoint = BerichtenEndpoint(map, page);
                          string url = berichtenEndpoint.Uri;
                          return ObjectCache.Invalidate(url);
                      }))
                      .TakeLast(1)
                      .DefaultIfEmpty();
        }

        /// <summary>
        /// Every cached message list that contains this message is edited under its own self link.
        /// </summary>
        private IObservable<Unit> MergeBerichtToCachedBerichten(BerichtBase bericht) =>
            ObjectCache.GetAllObjects<ZenApiList<BerichtBase>>()
                       .SelectMany(allBerichtenZenApiLists => allBerichtenZenApiLists)
                       .Where(berichten => berichten.Items.Exists(i => i.Id == bericht.Id))
                       .SelectMany(berichten => ObjectCache.EditItem(BerichtenEndpoint(berichten),
                       UpdateCachedBericht(bericht)));

        /// <summary>
        /// For every cached folder list that contains this folder, the edit goes to the root folder
        /// list key, whichever list matched.
        /// </summary>
        private IObservable<Unit> MergeMapToCachedMappen(Map map) =>
            ObjectCache.GetAllObjects<ZenApiList<Map>>()
                       .SelectMany(allMappenZenApiLists => allMappenZenApiLists)
                       .Where(mappen => mappen.Items.Exists(i => i.Id == map.Id))
                       .SelectMany(mappen => ObjectCache.EditItem(RootMappenEndpoint(), UpdateCachedMap(map)));

        /// <summary>
        /// A missing or partly downloaded file counts as not downloaded.
        /// </summary>
        private bool IsDownloaded(Bijlage bijlage) =>
            GetDownloadFile(bijlage).GetFileSize() == bijlage.Grootte;

        /// <summary>
        /// The local file is identified by the attachment's download URI and its name.
        /// </summary>
        private IFile GetDownloadFile(Bijlage bijlage) =>
            fileHelper.GetDownloadFile(new Uri(bijlage.Links.Download), bijlage.Naam);
    }
}
