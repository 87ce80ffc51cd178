/*
 * Serves studiewijzers, their onderdelen and onderdeel details, either straight from the local
 * data cache (Source.Internal) or by fetching them through the active account's request provider
 * (Source.External) and merging the result into the cache. Remote fetches of lists depend on the
 * active account's privileges, and items flagged InLeerlingArchief are dropped before they reach
 * the cache. A merge matches cached and fetched items by Id, sorting them into deleted, changed
 * and new sets, and sets IsNieuw or IsGewijzigd on the cached entries. Every single-item read
 * clears those flags on the cached instance, returns a clone and sends an ObjectStateChanged
 * message when a flag had been set. Detail HTML has its relative image links replaced with base64
 * data fetched through the same request provider.
 */
using Magister.Api.Comparer;
using Magister.Api.Enum;
using Magister.Api.Exceptions;
using Magister.Api.Helper;
using Magister.Api.Helpers;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using Magister.Api.Service.Response;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Magister.Api.Providers
{
    /// <summary>
    /// Keeps no data of its own: every list, appointment and flag it reads or changes lives in
    /// dataCache.Data, so two providers over the same cache see each other's merges.
    /// </summary>
    public class StudiewijzersProvider : IStudiewijzersProvider
    {
        /// <summary>
        /// Used for every remote call, including the raw image downloads made as
        /// HttpResponseMessage requests.
        /// </summary>
        private readonly IRequestProviderActiveUserAccount requestProvider;
        /// <summary>
        /// Its ActiveUserAccount privileges decide which remote list calls are made at all.
        /// </summary>
        private readonly IUserAccountsCache useraccountsCache;
        /// <summary>
        /// Data holds the Studiewijzers and Afspraken lists that the merge helpers change in place.
        /// </summary>
        private readonly IDataCache dataCache;
        /// <summary>
        /// Receives an ObjectStateChanged message whenever a read clears an IsNieuw or IsGewijzigd
        /// flag.
        /// </summary>
        private readonly IMessengerService messengerService;

        public StudiewijzersProvider(
            IRequestProviderActiveUserAccount requestProvider,
            IUserAccountsCache useraccountsCache,
            IDataCache dataCache,
            IMessengerService messengerService)
        {
            // Each dependency is checked here, so a missing service fails at construction time
            // instead of on first use.
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.useraccountsCache = useraccountsCache ?? throw new ArgumentNullException(nameof(useraccountsCache));
            this.dataCache = dataCache ?? throw new ArgumentNullException(nameof(dataCache));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
        }

        /// <summary>
        /// Source.Internal returns the cached list as it is, with no cloning and no flag clearing;
        /// Source.External rebuilds the list from up to two remote calls and merges it; any other
        /// Source value returns an empty list.
        /// </summary>
        public async Task<List<Studiewijzer>> GetStudiewijzersAsync(int personId, Source source)
        {
            List<Studiewijzer> studiewijzers = new List<Studiewijzer>();

            switch (source)
            {
                case Source.Internal:
                    studiewijzers = ReturnRequestedStudiewijzers();
                    break;

                case Source.External:
                    // With only the ProjectDocument privilege the list is still the empty one from
                    // the start, so AddRange below works; with neither privilege an empty list is
                    // merged and every cached studiewijzer is classed as deleted.
                    if (useraccountsCache.ActiveUserAccount.HasPrivilege(DravaRel.Models.Entities.Accounts.PrivilegeName.StudiewijzerDocument))
                    {
                        StudiewijzersResponse response = await requestProvider.GetAsync<StudiewijzersResponse>(EndPoints.GetStudiewijzers(personId));
                        List<Studiewijzer> studiewijzersResult = StudiewijzerMapper.ToModel(response.Items);
                        // Archived items are removed before the merge, so a studiewijzer that
                        // becomes archived drops out of the cache as a deletion.
                        studiewijzers = studiewijzersResult.Where(studiewijzer => !studiewijzer.InLeerlingArchief).ToList();
                    }

                    if (useraccountsCache.ActiveUserAccount.HasPrivilege(DravaRel.Models.Entities.Accounts.PrivilegeName.ProjectDocument))
                    {
                        StudiewijzersResponse response = await requestProvider.GetAsync<StudiewijzersResponse>(EndPoints.GetProjecten(personId));
                        List<Studiewijzer> studiewijzersResult = StudiewijzerMapper.ToModel(response.Items)
                            .Select(studiewijzer =>
                            {
                                // IsProject is stored on each project so the onderdelen and detail
                                // calls later choose the project endpoints instead of the
                                // studiewijzer ones.
                                studiewijzer.IsProject = true;
                                return studiewijzer;
                            })
                            .Where(studiewijzer => !studiewijzer.InLeerlingArchief).ToList();
                        studiewijzers.AddRange(studiewijzersResult);
                    }

                    // The merge compares the combined studiewijzer and project list against the
                    // whole cache, so projects and studiewijzers share one Id space there.
                    MergeStudiewijzersInCache(studiewijzers);
                    break;

                default: break;
            }

            return studiewijzers;
        }

        public List<Studiewijzer> GetStudiewijzersFromCache()
        {
            return ReturnRequestedStudiewijzers();
        }

        /// <summary>
        /// Returns an empty list without any remote call when the appointment is not cached, has no
        /// vakken, or the account lacks the StudiewijzerDocument privilege.
        /// </summary>
        public async Task<List<Studiewijzer>> GetStudiewijzersByAfspraakIdAsync(int personId, int afspraakId)
        {
            List<Studiewijzer> studiewijzers = new List<Studiewijzer>();

            Afspraak? afspraak = dataCache.Data.Afspraken.FirstOrDefault(a => a.AfspraakId == afspraakId);
            // This stays null when the appointment is not found or its Vakken is null, and the
            // check below relies on that to skip the request.
            IEnumerable<int>? vakIds = afspraak?.Vakken?
                .Select(v => v.Id);

            if (useraccountsCache.ActiveUserAccount.HasPrivilege(DravaRel.Models.Entities.Accounts.PrivilegeName.StudiewijzerDocument) && vakIds != null && vakIds.Any())
            {
                // For vak ids 12 and 34 this gives "12,34", passed as one query value.
                string vakIdsString = string.Join(",", vakIds);
                // afspraak cannot be null here because a non-null vakIds implies it was found; the
                // invariant culture keeps the date in a year-month-day form whatever the device
                // culture is.
                string endpoint = EndPoints.GetStudiewijzersByVakId(personId, afspraak!.LocalBegin.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), vakIdsString);
                StudiewijzersResponse response = await requestProvider.GetAsync<StudiewijzersResponse>(endpoint);
                studiewijzers = StudiewijzerMapper.ToModel(response.Items).Where(studiewijzer => !studiewijzer.InLeerlingArchief).ToList();

                // synchronization date
                DateTime syncDate = DateTime.Now;
                foreach (Studiewijzer studiewijzer in studiewijzers)
                {
                    studiewijzer.LastSynchronized = syncDate;
                }

                // Results are attached to the appointment and then stored one by one with
                // InsertOrReplaceStudiewijzer, skipping the diff merge, so IsNieuw and IsGewijzigd
                // are not computed on this path.
                afspraak!.Studiewijzers = studiewijzers;
                dataCache.Data.InsertOrReplaceAfspraak(afspraak);
                foreach (Studiewijzer studiewijzer in studiewijzers)
                {
                    dataCache.Data.InsertOrReplaceStudiewijzer(studiewijzer);
                }
            }

            return studiewijzers;
        }

        /// <summary>
        /// Internal and default both return the cached clone's Onderdelen, which is null for an
        /// unknown id; External needs the studiewijzer to be cached already, because its IsProject
        /// flag chooses the endpoint.
        /// </summary>
        public async Task<List<StudiewijzerOnderdeel>> GetStudiewijzerOnderdelenAsync(int personId, int id, Source source)
        {
            // This read runs for every source, so it already clears the cached flags and may send
            // a change message before anything is fetched.
            Studiewijzer studiewijzerCache = ReturnRequestedStudiewijzer(id);
            List<StudiewijzerOnderdeel> studiewijzerOnderdelen = new List<StudiewijzerOnderdeel>();

            switch (source)
            {
                case Source.Internal:
                    studiewijzerOnderdelen = studiewijzerCache?.Onderdelen;
                    break;

                case Source.External:
                    StudiewijzerDto studiewijzerResult;

                    // The null-forgiving operator hides that an uncached id throws
                    // NullReferenceException here.
                    if (studiewijzerCache!.IsProject)
                    {
                        studiewijzerResult = await requestProvider.GetAsync<StudiewijzerDto>(EndPoints.GetProject(personId, id));
                    }
                    else
                    {
                        studiewijzerResult = await requestProvider.GetAsync<StudiewijzerDto>(EndPoints.GetStudiewijzer(personId, id));
                    }

                    Studiewijzer studiewijzerResponseUpdated = StudiewijzerMapper.ToModel(studiewijzerResult);
                    // The merge updates the cached onderdelen list, and the re-read below returns
                    // a fresh clone of the merged state, with flags cleared again.
                    MergeStudiewijzerInCache(studiewijzerResponseUpdated, DateTime.UtcNow);
                    studiewijzerOnderdelen = ReturnRequestedStudiewijzer(id).Onderdelen;
                    break;

                default:
                    studiewijzerOnderdelen = studiewijzerCache?.Onderdelen;
                    break;
            }

            return studiewijzerOnderdelen;
        }

        /// <summary>
        /// Both cache reads run first for every source, clearing flags on the cached studiewijzer
        /// and onderdeel; External then fetches the detail, inlines its images, merges it and reads
        /// it back.
        /// </summary>
        public async Task<StudiewijzerOnderdeel> GetStudiewijzerOnderdeelAsync(int personId, int studiewijzerId, int id, Source source)
        {
            Studiewijzer studiewijzerCache = ReturnRequestedStudiewijzer(studiewijzerId);
            StudiewijzerOnderdeel onderdeelCache = ReturnRequestedStudiewijzerOnderdeel(studiewijzerId, id);

            switch (source)
            {
                case Source.Internal:
                    return onderdeelCache;

                case Source.External:
                    StudiewijzerOnderdeelDetailDto onderdeelResult;

                    if (studiewijzerCache!.IsProject)
                    {
                        onderdeelResult = await requestProvider.GetAsync<StudiewijzerOnderdeelDetailDto>(EndPoints.GetProjectOnderdeel(personId, studiewijzerId, id));
                    }
                    else
                    {
                        onderdeelResult = await requestProvider.GetAsync<StudiewijzerOnderdeelDetailDto>(EndPoints.GetStudiewijzerOnderdeel(personId, studiewijzerId, id));
                    }

                    // This is the same object as onderdeelResult, so the Html assignment below
                    // changes the fetched DTO itself.
                    StudiewijzerOnderdeelDetailDto onderdeelResultUpdated = onderdeelResult;

                    // Images are inlined before mapping, so the HTML that reaches the cache
                    // already carries the image data.
                    onderdeelResultUpdated.Html = await AlterStudieWijzerOnderdeelHtml(onderdeelResult.Html);
                    StudiewijzerOnderdeel onderdeelResponseUpdated = StudiewijzerMapper.ToModel(onderdeelResultUpdated);

                    MergeStudiewijzerOnderdeelInCache(studiewijzerId, onderdeelResponseUpdated, DateTime.UtcNow);
                    return ReturnRequestedStudiewijzerOnderdeel(studiewijzerId, id);

                default:
                    break;
            }

            // Reached only for Source values other than Internal and External.
            return onderdeelCache;
        }

        /// <summary>
        /// Finds relative image links, downloads each one, then swaps every link for its base64
        /// content; HTML with no such links goes through with nothing fetched.
        /// </summary>
        private async Task<string> AlterStudieWijzerOnderdeelHtml(string html)
        {
            List<string> imageLinks = HtmlHelper.GetRelativeImageLinks(html);
            Dictionary<string, byte[]> imageContents = await FetchImages(imageLinks);
            return HtmlHelper.ReplaceImageLinksWithBase64Encoding(html, imageContents);
        }

        /// <summary>
        /// Downloads run one after another; a failing request aborts the whole detail fetch, and a
        /// link listed twice makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private async Task<Dictionary<string, byte[]>> FetchImages(List<string> imageLinks)
        {
            Dictionary<string, byte[]> imageContents = new Dictionary<string, byte[]>();

            foreach (string imageLink in imageLinks)
            {
                // The response is reduced to its body bytes through the Rx SelectMany over the
                // content read, then awaited.
                byte[] imageContent = await requestProvider.GetAsync<HttpResponseMessage>(imageLink).SelectMany(res => res.Content.ReadAsByteArrayAsync());
                imageContents.Add(imageLink, imageContent);
            }

            return imageContents;
        }

        /// <summary>
        /// These public cache reads go through the same helpers as the async paths, so each call
        /// also clears change flags and can send a message.
        /// </summary>
        public Studiewijzer GetStudiewijzerFromCache(int id)
        {
            return ReturnRequestedStudiewijzer(id);
        }

        public StudiewijzerOnderdeel GetStudiewijzerOnderdeelFromCache(int studiewijzerId, int onderdeelId)
        {
            return ReturnRequestedStudiewijzerOnderdeel(studiewijzerId, onderdeelId);
        }

        /// <summary>
        /// Returns the cached list object, so callers and the merge helpers work on what the cache
        /// holds.
        /// </summary>
        private List<Studiewijzer> ReturnRequestedStudiewijzers()
        {
            return dataCache.Data.Studiewijzers;
        }

        /// <summary>
        /// Returns null when the id is not cached, otherwise a clone; the flags are cleared on the
        /// cached instance, so a change is reported by only the first read after a merge.
        /// </summary>
        private Studiewijzer ReturnRequestedStudiewijzer(int id, string originId = "")
        {
            Studiewijzer? studiewijzer = dataCache.Data.Studiewijzers.Find(a => a.Id == id);

            if (studiewijzer == null)
            {
                return null!;
            }

            // Captured before the reset below, because afterwards both flags are false.
            bool isChanged = studiewijzer.IsNieuw || studiewijzer.IsGewijzigd;

            // Notify caller that it is cleared.
            studiewijzer.IsNieuw = false;
            studiewijzer.IsGewijzigd = false;

            // Create clone
            Studiewijzer studiewijzerClone = studiewijzer.Clone();

            if (isChanged)
            {
                messengerService.Send(this, MessageType.ObjectStateChanged.ToString(), studiewijzerClone);
            }

            // Callers receive the Clone result rather than the cached instance; the message
            // carries the same clone.
            return studiewijzerClone;
        }

        /// <summary>
        /// Returns null when either the studiewijzer or the onderdeel is not cached; the cleared
        /// flags are written back through InsertOrReplaceStudiewijzerOnderdeel before the clone is
        /// made.
        /// </summary>
        private StudiewijzerOnderdeel ReturnRequestedStudiewijzerOnderdeel(int studiewijzerId, int id, string originId = "")
        {
            Studiewijzer studiewijzer = dataCache.Data.Studiewijzers.Find(a => a.Id == studiewijzerId);

            if (studiewijzer == null)
            {
                return null!;
            }

            StudiewijzerOnderdeel onderdeelCache = studiewijzer.Onderdelen.FirstOrDefault(x => x.Id == id);

            if (onderdeelCache == null)
            {
                return null!;
            }

            bool isChanged = onderdeelCache.IsNieuw || onderdeelCache.IsGewijzigd;

            // Notify caller that it is cleared.
            onderdeelCache.IsNieuw = false;
            onderdeelCache.IsGewijzigd = false;

            dataCache.Data.InsertOrReplaceStudiewijzerOnderdeel(studiewijzer, onderdeelCache);

            StudiewijzerOnderdeel onderdeelClone = onderdeelCache.Clone();
            // Only direct children are counted: a map with Id 5 and two bronnen whose ParentId is
            // 5 gets 2. Counts are set on the clone, so the cached bronnen never hold them.
            foreach (StudiewijzerOnderdeelBijlage bijlage in onderdeelClone.Bronnen)
            {
                if (bijlage.BronSoort == BronSoort.Map)
                {
                    // Create file count in mapCache
                    bijlage.AantalBijlagenInMap = onderdeelClone.Bronnen.Count(b => b.ParentId == bijlage.Id);
                }
            }

            if (isChanged)
            {
                messengerService.Send(this, MessageType.ObjectStateChanged.ToString(), onderdeelClone);
            }

            return onderdeelClone;
        }

        /// <summary>
        /// Matches the cache against the fetched list by Id; for cached {1,2} and fetched {2,3},
        /// item 1 is deleted, item 2 is compared for changes and item 3 is inserted.
        /// </summary>
        private void MergeStudiewijzersInCache(List<Studiewijzer> serviceData)
        {
            DateTime syncDate = DateTime.UtcNow;
            List<Studiewijzer> deletedItems = new List<Studiewijzer>();
            List<int> changedItems = new List<int>();
            List<int> insertItems = new List<int>();
            List<Studiewijzer> collection = ReturnRequestedStudiewijzers();

            // These queries are lazy, so every Contains call below walks the whole list again.
            IEnumerable<int> collectionIds = collection.Select(item => item.Id);
            IEnumerable<int> serviceDataIds = serviceData.Select(item => item.Id);

            // Check if collection has any items
            if (collection.Any())
            {
                // Detect deleted items
                deletedItems = collection.Where(x => !serviceDataIds.Contains(x.Id)).ToList();

                // Detect changed items
                changedItems = collection.Where(x => serviceDataIds.Contains(x.Id)).Select(x => x.Id).ToList();

                // Detect new items
                insertItems = serviceData.Where(x => !collectionIds.Contains(x.Id)).Select(x => x.Id).ToList();
            }
            else
            {
                // Detect new items
                insertItems = serviceData.Select(x => x.Id).ToList();
            }

            // Deletions, updates and inserts run in this order against the cache; a failure
            // part-way leaves the earlier steps applied.
            try
            {
                UpdateDeletedItemsInCache(deletedItems);
                UpdateChangedItemsInCache(collection, serviceData, changedItems, syncDate);
                InsertNewItemInCache(collection, serviceData, insertItems, syncDate);
            }
            catch (Exception ex)
            {
                // Any failure is reported as a warning and then rethrown as a ProviderException of
                // Warning severity, wrapping the original exception.
                Helper.Helpers.ReportWarning(ex, "Cache Merge",
                    $"{nameof(MergeStudiewijzersInCache)}: Exception in verwijderen, bijwerken of toevoegen.");

                throw new ProviderException(ProviderResources.ERROR_STUDIEWIJZERS_OPHALEN, ex,
                    ProviderExceptionSeverity.Warning);
            }
        }

        /// <summary>
        /// Merges only the fetched onderdelen into the cached studiewijzer; other fields of the
        /// fetched studiewijzer are not copied. The id must already be cached, or reading
        /// Onderdelen throws.
        /// </summary>
        private void MergeStudiewijzerInCache(Studiewijzer studiewijzer, DateTime syncDate)
        {
            DateTime tempSyncDate = DateTime.UtcNow;
            List<StudiewijzerOnderdeel> deletedItems = new List<StudiewijzerOnderdeel>();
            List<int> changedItems = new List<int>();
            List<int> insertItems = new List<int>();

            // The object edited below is the clone returned by this read, and it is stored back
            // with InsertOrReplaceStudiewijzer at the end; this read also clears its flags.
            Studiewijzer studiewijzerCache = ReturnRequestedStudiewijzer(studiewijzer.Id);
            List<StudiewijzerOnderdeel> collection = studiewijzerCache.Onderdelen;
            List<StudiewijzerOnderdeel> serviceData = studiewijzer.Onderdelen;

            IEnumerable<int> collectionIds = collection.Select(item => item.Id);
            IEnumerable<int> serviceDataIds = serviceData.Select(item => item.Id);

            // Check if collection has any items
            if (collection.Any())
            {
                // Detect deleted items
                deletedItems = collection.Where(x => !serviceDataIds.Contains(x.Id)).ToList();

                // Detect changed items
                changedItems = collection.Where(x => serviceDataIds.Contains(x.Id)).Select(x => x.Id).ToList();

                // Detect new items
                insertItems = serviceData.Where(x => !collectionIds.Contains(x.Id)).Select(x => x.Id).ToList();
            }
            else
            {
                // Detect new items
                insertItems = serviceData.Select(x => x.Id).ToList();
            }

            try
            {
                // InsertNewOnderdelenInCache checks Onderdelen.Any() after deletions have run, so
                // if every old onderdeel was deleted and none kept, the new ones get IsNieuw
                // false.
                UpdateDeletedOnderdelenInCache(deletedItems, studiewijzerCache);
                UpdateChangedOnderdelenInCache(serviceData, changedItems, tempSyncDate, studiewijzerCache);
                InsertNewOnderdelenInCache(serviceData, insertItems, tempSyncDate, studiewijzerCache);
            }
            catch (Exception ex)
            {
                Helper.Helpers.ReportWarning(ex, "Cache Merge",
                    $"{nameof(MergeStudiewijzersInCache)}: Exception in verwijderen, bijwerken of toevoegen.");

                throw new ProviderException(ProviderResources.ERROR_STUDIEWIJZERS_OPHALEN, ex,
                    ProviderExceptionSeverity.Warning);
            }

            // The caller's syncDate goes only on the studiewijzer; its onderdelen were stamped
            // with tempSyncDate.
            studiewijzerCache.LastSynchronized = syncDate;
            dataCache.Data.InsertOrReplaceStudiewijzer(studiewijzerCache);
        }

        /// <summary>
        /// Stamps both the onderdeel and its StudiewijzerOnderdeelDetail, so the detail must be
        /// non-null; the parent studiewijzer must be cached, or reading Onderdelen throws.
        /// </summary>
        private void MergeStudiewijzerOnderdeelInCache(int studiewijzerId, StudiewijzerOnderdeel onderdeel, DateTime syncDate)
        {
            onderdeel.LastSynchronized = syncDate;
            onderdeel.StudiewijzerOnderdeelDetail.LastSynchronized = syncDate;
            onderdeel.IsGewijzigd = false;
            onderdeel.IsVerwijderd = false;

            Studiewijzer studiewijzer = ReturnRequestedStudiewijzer(studiewijzerId);
            // Looked up in the clone's onderdelen, so the Omschrijving kept below is the one from
            // the last list merge.
            StudiewijzerOnderdeel ledenCache = studiewijzer.Onderdelen.Where(o => o.Id == onderdeel.Id).FirstOrDefault();

            if (ledenCache != null) {
                onderdeel.Omschrijving = ledenCache.Omschrijving;
            }

            dataCache.Data.InsertOrReplaceStudiewijzerOnderdeel(studiewijzer, onderdeel);
        }

        /// <summary>
        /// Ids come from serviceData, so First always finds a match; an Id that appears twice in
        /// serviceData is added twice.
        /// </summary>
        private void InsertNewItemInCache(List<Studiewijzer> collection, List<Studiewijzer> serviceData, List<int> insertIds, DateTime syncDate)
        {
            // A cache that was empty before this merge marks nothing as new, so the first load
            // does not flag every item.
            bool isExistingCollection = collection.Any();

            foreach (int id in insertIds)
            {
                Studiewijzer item = serviceData.First(item => item.Id == id);

                // Default values for the field that are not included in the webservice response
                item.IsGewijzigd = false;
                item.IsVerwijderd = false;
                item.LastSynchronized = syncDate;
                item.IsNieuw = isExistingCollection; // Only notify for new items in an existing collection

                dataCache.Data.Studiewijzers.Add(item);
            }
        }

        /// <summary>
        /// Remove matches entries through the item's Equals; the items here were taken from the
        /// cache itself.
        /// </summary>
        private void UpdateDeletedItemsInCache(List<Studiewijzer> deletedItems)
        {
            foreach (Studiewijzer deletedItem in deletedItems)
            {
                dataCache.Data.Studiewijzers.Remove(deletedItem);
            }
        }

        /// <summary>
        /// The fetched item replaces the cached one but takes over its IsNieuw and Onderdelen;
        /// IsGewijzigd is set when StudiewijzerComparer finds the two different.
        /// </summary>
        private void UpdateChangedItemsInCache(List<Studiewijzer> collection, List<Studiewijzer> newData, List<int> changeIds, DateTime syncDate)
        {
            StudiewijzerComparer studiewijzerComparer = new StudiewijzerComparer();

            foreach (int id in changeIds)
            {
                Studiewijzer oldItem = collection.First(item => item.Id == id);
                Studiewijzer newItem = newData.First(item => item.Id == id);

                newItem.IsNieuw = oldItem.IsNieuw;
                // Onderdelen are copied before the comparison, so they never make a studiewijzer
                // count as changed, and a list refresh keeps the cached onderdelen.
                newItem.Onderdelen = oldItem.Onderdelen;

                newItem.LastSynchronized = syncDate;
                newItem.IsGewijzigd = !studiewijzerComparer.Equals(oldItem, newItem);

                dataCache.Data.InsertOrReplaceStudiewijzer(newItem);
            }
        }

        /// <summary>
        /// New onderdelen are appended to the given studiewijzer's own list; IsNieuw follows
        /// whether that list still has entries at this point.
        /// </summary>
        private void InsertNewOnderdelenInCache(List<StudiewijzerOnderdeel> serviceData, List<int> insertIds, DateTime syncDate, Studiewijzer studiewijzer)
        {
            bool isExistingCollection = studiewijzer.Onderdelen.Any();

            foreach (int id in insertIds)
            {
                StudiewijzerOnderdeel item = serviceData.First(item => item.Id == id);

                // Default values for the field that are not included in the webservice response
                item.IsGewijzigd = false;
                item.IsVerwijderd = false;
                item.LastSynchronized = syncDate;
                item.IsNieuw = isExistingCollection; // Only notify for new items in an existing collection

                studiewijzer.Onderdelen.Add(item);
            }
        }

        /// <summary>
        /// Removes each onderdeel from the given studiewijzer's list, matching entries through its
        /// Equals.
        /// </summary>
        private void UpdateDeletedOnderdelenInCache(List<StudiewijzerOnderdeel> deletedItems, Studiewijzer studiewijzer)
        {
            foreach (StudiewijzerOnderdeel deletedItem in deletedItems)
            {
                studiewijzer.Onderdelen.Remove(deletedItem);
            }
        }

        /// <summary>
        /// Replaces each matched onderdeel in place and keeps its position in the list.
        /// </summary>
        private void UpdateChangedOnderdelenInCache(List<StudiewijzerOnderdeel> newData, List<int> changeIds, DateTime syncDate, Studiewijzer studiewijzer)
        {
            StudiewijzerOnderdeelComparer studiewijzerComparer = new StudiewijzerOnderdeelComparer();

            foreach (int id in changeIds)
            {
                StudiewijzerOnderdeel oldItem = studiewijzer.Onderdelen.First(item => item.Id == id);
                StudiewijzerOnderdeel newOnderdeel = newData.First(item => item.Id == id);

                // The cached HTML, which may already hold inlined images, is carried over before
                // the comparison, so HTML differences never mark an onderdeel as changed here.
                newOnderdeel.StudiewijzerOnderdeelDetail.Html = oldItem.StudiewijzerOnderdeelDetail.Html;
                newOnderdeel.IsNieuw = oldItem.IsNieuw;
                newOnderdeel.LastSynchronized = syncDate;
                newOnderdeel.IsGewijzigd = !studiewijzerComparer.Equals(oldItem, newOnderdeel);

                // Unchanged onderdelen keep their cached Bronnen; changed ones take the fetched
                // Bronnen.
                if (!newOnderdeel.IsGewijzigd)
                {
                    newOnderdeel.Bronnen = oldItem.Bronnen;
                }

                // The index is looked up again because oldItem may not be the only match; a
                // negative index leaves the list untouched.
                int index = studiewijzer.Onderdelen.FindIndex(x => x != null && x.Id == newOnderdeel.Id);
                if (index >= 0)
                {
                    studiewijzer.Onderdelen[index] = newOnderdeel;
                }
            }
        }        
        
        /// <summary>
        /// Returns null when the studiewijzer is not cached; otherwise it returns the clone's
        /// onderdelen, after the read has cleared the studiewijzer's flags.
        /// </summary>
        public List<StudiewijzerOnderdeel> GetStudiewijzerOnderdelenFromCache(int studiewijzerId)
        {
            return GetStudiewijzerFromCache(studiewijzerId)?.Onderdelen;
        }
    }
}
