/*
 * Loads assignments (opdrachten) and their versions for a person, either from the shared data
 * cache or from remote endpoints through the request provider, and writes what it fetches back
 * into that cache. Single assignments and version lists replace one cached entry through
 * InsertOrReplaceOpdracht. A full list fetch runs a three-way merge that removes, replaces and
 * adds cached entries and sets their IsNieuw, IsGewijzigd and IsVerwijderd flags. The Source
 * argument picks between cached data, a remote fetch, or an empty result.
 */
using Magister.Api.Enum;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model.Common;
using Magister.Api.Model.Opdrachten;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto.Opdrachten;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using Magister.Api.Service.Response;
using DravaRel.Models.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;

namespace Magister.Api.Providers
{
    public class OpdrachtenProvider : IOpdrachtenProvider
    {

        private readonly IDataCache dataCache;
        private readonly IRequestProviderActiveUserAccount requestProvider;

        public OpdrachtenProvider(IRequestProviderActiveUserAccount requestProvider, IDataCache dataCache)
        {
            // A null request provider throws at construction, while a null data cache only fails
            // at the first cache access.
            this.requestProvider = requestProvider ?? throw new ArgumentNullException();
            this.dataCache = dataCache;
        }

        public async Task<Opdracht> GetOpdrachtDetailAsync(int personId, int id, Source source)
        {
            // The cache lookup runs before the switch, even for External, so any cached copy has
            // its IsNieuw and IsGewijzigd flags cleared even when the fetched object is returned
            // instead.
            var opdracht = GetOpdrachtFromCache(id);

            switch (source)
            {
                case Source.Internal:
                    return opdracht;
                case Source.External:

                    // Awaiting the Rx observable yields its last element, and an empty sequence
                    // makes the await throw.
                    var opdrachtAwaiter = requestProvider.GetAsync<OpdrachtDto>(EndPoints.GetOpdracht(personId, id))
                        .Select(dto => dto.ToModel())
                        .GetAwaiter();

                    if (!opdrachtAwaiter.IsCompleted)
                        await opdrachtAwaiter;

                    var data = opdrachtAwaiter.GetResult();

                    data.LastSynchronized = DateTime.Now;

                    // The fetched object replaces the cached entry with the same Id, or is added
                    // if none exists.
                    MergeOpdrachtInCache(data);

                    return data;
                default:
                    return opdracht;
            }
        }

        /// <summary>
        /// Mapping, stamping and caching all happen inside Select, so they run only as values reach
        /// a subscriber.
        /// </summary>
        public IObservable<Opdracht> GetOpdrachtDetail(int persoonId, int opdrachtId)
        {
            return this.requestProvider.GetAsync<OpdrachtDto>(
                EndPoints.GetOpdracht(persoonId, opdrachtId))
                .Select(dto =>
                {
                    var opdracht = dto.ToModel();
                    opdracht.LastSynchronized = DateTime.Now;

                    MergeOpdrachtInCache(opdracht);

                    return opdracht;
                });
        }

        public IObservable<Unit> ExtendOpdrachtWithOpdrachtVersies(Opdracht opdracht)
        {
            // Each Self href of each navigation item becomes one GET request. Merge runs the
            // requests together, and Rx ToList emits once after all of them complete, so Versies
            // follows completion order, not navigation order. With no Self links, the list is
            // empty and Versies is set to an empty list.
            return opdracht.VersieNavigatieItems
                .SelectMany(item => item.Links
                    .Where(link => link.Rel == RelType.Self)
                    .Select(link => link.Href))
                .ToList()
                .Select(endpoint => this.requestProvider.GetAsync<OpdrachtVersieDto>(endpoint)
                    .Select(dto => 
                    {
                        var opdrachtViewModel = dto.ToModel();
                        // Recording the fetched endpoint as the Self link is what lets
                        // UpdateOpdrachtVersie find its PUT target later.
                        opdrachtViewModel.Links = new List<Link>() { new Link() { Href = endpoint, Rel = RelType.Self } };

                        return opdrachtViewModel;
                    }))
                .Merge()
                .ToList()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Do((opdrachtVersies) =>
                {
                    opdracht.Versies = opdrachtVersies.ToList();

                    this.MergeOpdrachtInCache(opdracht);

                })
                .ToUnit();
        }

        public IObservable<Unit> UpdateOpdrachtVersie(OpdrachtVersie opdrachtVersie)
        {
            // First throws InvalidOperationException if the version carries no Self link.
            var endpoint = opdrachtVersie.Links.First(link => link.Rel == RelType.Self).Href;
            var dto = Magister.Api.Model.Mapper.OpdrachtenMapper.ToDto(opdrachtVersie);

            return this.requestProvider.PutAsync<OpdrachtVersieDto>(endpoint, dto)
                .Do((versieDto) =>
                {
                    // The version returned by the server, not the one sent, replaces the cached
                    // version.
                    this.MergeOpdrachtVersieInCache(versieDto.ToModel());

                }).ToUnit();
        }

        /// <summary>
        ///     Haalt de opdrachten op van het opgegeven persoonId.
        /// </summary>
        /// <returns>De opdrachten uit de opgegeven bron, of een lege lijst.</returns>
        public async Task<List<Opdracht>> GetOpdrachtenAsync(int personId, Source source)
        {
            switch (source)
            {
                case Source.Empty:
                    return new List<Opdracht>();
                case Source.Internal:
                    return this.GetOpdrachtenFromCache();
                case Source.External:
                    var awaiter = this.requestProvider.GetAsync<OpdrachtenResponse>(EndPoints.GetOpdrachten(personId, ""))
                       .Select(dto => dto.Items.ToModel())
                       .GetAwaiter();

                    if (!awaiter.IsCompleted)
                        await awaiter;

                    // The await has completed here, so GetResult returns the mapped list without
                    // blocking.
                    var data = awaiter.GetResult();

                    this.MergeOpdrachtenInCache(data);
                    // The whole merged cache list is returned, not just the items from this
                    // response.
                    return this.GetOpdrachtenFromCache();
                default:
                    return new List<Opdracht>();
            }
        }

        public Opdracht GetOpdrachtFromCache(int id)
        {
            // The cached object itself is returned, so clearing its flags marks it as seen for
            // every other holder. The result is null when the Id is not cached.
            var opdracht = this.dataCache.Data.Opdrachten.FirstOrDefault(x => x.Id == id);

            if(opdracht != null)
            {
                opdracht.IsNieuw = false;
                opdracht.IsGewijzigd = false;
            }
           
            return opdracht;
        }

        public List<Opdracht> GetOpdrachtenFromCache()
        {
            return this.dataCache.Data.Opdrachten;
        }

        /// <summary>
        ///     Voegt een <see cref="Opdracht" />-object toe of werkt de bestaande opdracht bij in de cache.
        /// </summary>
        /// <param name="opdracht">De op te slaan data.</param>
        private void MergeOpdrachtInCache(Opdracht opdracht)
        {
            this.dataCache.Data.InsertOrReplaceOpdracht(opdracht);
        }

        /// <summary>
        ///     Vervangt een <see cref="OpdrachtVersie" />-object in de bijbehorende opdracht in de cache.
        /// </summary>
        /// <param name="opdrachtVersie">De op te slaan data.</param>
        private void MergeOpdrachtVersieInCache(OpdrachtVersie opdrachtVersie)
        {
            var parentOpdracht = this.GetOpdrachtFromCache(opdrachtVersie.OpdrachtId);
            if (parentOpdracht != null)
            {
                // If no version has this Id, FirstOrDefault gives null, IndexOf gives -1, and the
                // indexer assignment throws ArgumentOutOfRangeException.
                var indexToReplace = parentOpdracht.Versies.IndexOf(parentOpdracht.Versies.FirstOrDefault(v => v.Id == opdrachtVersie.Id));
                parentOpdracht.Versies[indexToReplace] = opdrachtVersie;
                this.MergeOpdrachtInCache(parentOpdracht);
            }
        }

        /// <summary>
        ///     Syncs the opdrachts collection with the given collection.
        /// </summary>
        /// <param name="serviceData">The collection to assign.</param>
        private void MergeOpdrachtenInCache(List<Opdracht> serviceData)
        {
            // One UTC timestamp is shared by every item touched in this sync.
            var cacheDate = DateTime.UtcNow;

            var deleteIds = new List<int>();
            var changeIds = new List<int>();
            var insertIds = new List<int>();

            var collection = this.GetOpdrachtenFromCache();
            var collectionIds = collection.Select((item) => item.Id).ToList();
            var serviceDataIds = serviceData.Select((item) => item.Id).ToList();

            // Example: cached Ids {1,2} and service Ids {2,3} give delete {1}, change {2} and
            // insert {3}. With an empty cache, every service Id is inserted.
            if (collection.Any())
            {
                deleteIds = collection.Where((item) => !serviceDataIds.Contains(item.Id)).Select((item) => item.Id).ToList();
                changeIds = collection.Where((item) => serviceDataIds.Contains(item.Id)).Select((i) => i.Id).ToList();
                insertIds = serviceData.Where((item) => !collectionIds.Contains(item.Id)).Select((i) => i.Id).ToList();
            }
            else
            {
                insertIds = serviceData.Select((item) => item.Id).ToList();
            }

            // Any exception in the three steps is reported and rethrown as a ProviderException,
            // and the steps that finished before it stay applied.
            try
            {
                this.UpdateDeletedOpdrachtenInCache(deleteIds, cacheDate);
                this.UpdateChangedOpdrachtenICache(collection, serviceData, changeIds, cacheDate);
                this.InsertNewOpdrachtenInCache(collection, serviceData, insertIds, cacheDate);
            }
            catch (Exception ex)
            {
                Helper.Helpers.ReportWarning(ex, "Opdrachten", "OpdrachtenProvider.MergeOpdrachtenInCache");

                throw new ProviderException(
                    ProviderResources.ERROR_OPDRACHTEN_OPHALEN,
                    ex,
                    ProviderExceptionSeverity.Error);
            }
        }

        private void UpdateDeletedOpdrachtenInCache(List<int> deleteIds, DateTime syncDate)
        {
            foreach (var id in deleteIds)
            {
                // Find returns null for an Id that is no longer cached, and Remove(null) then just
                // returns false.
                var deleteItem = this.dataCache.Data.Opdrachten.Find((opdracht) => opdracht.Id == id);

                this.dataCache.Data.Opdrachten.Remove(deleteItem);
            }
        }

        private void UpdateChangedOpdrachtenICache(List<Opdracht> collection, List<Opdracht> newData, List<int> changeIds, DateTime syncDate)
        {
            var comparer = new Magister.Api.Comparer.OpdrachtComparer();

            foreach (var id in changeIds)
            {
                // item is the previously cached object and newItem is the service copy; First
                // relies on both lists containing the Id, which holds because changeIds is the
                // intersection of the two.
                var item = collection.First((i) => i.Id == id);
                var newItem = newData.First((i) => i.Id == id);

                newItem.LastSynchronized = syncDate;
                item.LastSynchronized = syncDate;

                // A changed item is marked modified. An unchanged one inherits the old flags, so
                // an item still flagged new stays new after a resync.
                if (!comparer.Equals(item, newItem))
                {
                    newItem.IsGewijzigd = true;
                    newItem.IsNieuw = false;
                    newItem.IsVerwijderd = false;
                }
                else
                {
                    newItem.IsGewijzigd = item.IsGewijzigd;
                    newItem.IsNieuw = item.IsNieuw;
                    newItem.IsVerwijderd = item.IsVerwijderd;
                }

                // Reassigning the local variable has no effect of its own; the cache entry is
                // replaced by the service object in the next call.
                item = newItem;

                this.dataCache.Data.InsertOrReplaceOpdracht(item);
            }
        }

        private void InsertNewOpdrachtenInCache(List<Opdracht> collection, List<Opdracht> serviceData, List<int> insertIds, DateTime syncDate)
        {
            // Inserts are flagged new only when the cache already held items, so the first fill of
            // an empty cache marks nothing as new. Example: with a cache of {1}, a fetched Id 5
            // gets IsNieuw true, while on an empty cache it gets false.
            bool newDataArrived = collection.Any();

            foreach (var opdrachtId in insertIds)
            {
                var newItem = serviceData.First((item) => item.Id == opdrachtId);

                newItem.IsNieuw = newDataArrived;
                newItem.IsGewijzigd = false;
                newItem.IsVerwijderd = false;
                newItem.LastSynchronized = syncDate;

                this.dataCache.Data.InsertOrReplaceOpdracht(newItem);
            }
        }
    }
}
