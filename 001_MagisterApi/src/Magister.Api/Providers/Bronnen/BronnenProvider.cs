/*
 * Serves Bron folders and their contents either from the in-memory data cache or, for the External
 * source, from the Magister endpoints, merging fetched items into the cache before answering from
 * it. The cache is one flat list read per parent through ParentId, with 0 used for the top-level
 * folders. A merge diffs the cached children of one parent against the fetched items by Id,
 * removes the ones no longer returned, replaces the ones still present and adds the rest, setting
 * the IsNieuw, IsGewijzigd and IsVerwijderd flags along the way. Reading a single Bron through
 * GetBronFromCache clears its new and changed flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api.Comparer;
using JetBrains.Annotations;
using Magister.Api.Enum;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using Magister.Api.Service.Response;

// ReSharper disable once CheckNamespace
namespace Magister.Api.Providers
{
    public class BronnenProvider : IBronnenProvider
    {
        private IRequestProviderActiveUserAccount requestProvider;
        private readonly IDataCache dataCache;

        public BronnenProvider(IRequestProviderActiveUserAccount requestProvider, IDataCache dataCache)
        {
            this.requestProvider = requestProvider;
            this.dataCache = dataCache;
        }

        #region Interface methods.

        /// <summary>
        /// External fetches the top-level folders, merges them under parent 0 and returns the cache
        /// view instead of the mapped models, so flags set during the merge are included; Empty and
        /// unrecognised sources give an empty list.
        /// </summary>
        public async Task<List<Bron>> GetBronMappenAsync(int personId, Enum.Source source)
        {
            switch (source)
            {
                case Enum.Source.Empty:
                    return new List<Bron>();

                case Enum.Source.Internal:
                    return GetBronnenFromCache(0);

                case Enum.Source.External:
                    var response = await requestProvider.GetAsync<BronnenResponse>(EndPoints.GetBronMappen(personId));
                    var models = BronMapper.ToModel(response.Items);

                    MergeBronnenInCache(models, 0);
                    return GetBronnenFromCache(0);

                default:
                    return new List<Bron>();
            }
        }

        public async Task<List<Bron>> GetBronnenFromMapAsync(int personId, Bron bron, Enum.Source source)
        {
            switch (source)
            {
                case Enum.Source.Empty:
                    return new List<Bron>();

                case Enum.Source.Internal:
                    // Reads the children cached under this folder's Id without contacting the
                    // server.
                    return GetBronnenFromCache(bron.Id);

                case Enum.Source.External:
                    return await GetMagisterBronnenFromMap(personId, bron);

                default:
                    return new List<Bron>();
            }
        }


        /// <summary>
        /// Clears IsNieuw and IsGewijzigd on the cached instance itself, so the change stays in the
        /// cache; returns null when no Bron has this Id.
        /// </summary>
        public Bron GetBronFromCache(int id)
        {
            var bron = dataCache.Data.Bronnen.FirstOrDefault(x => x.Id == id);

            if (bron != null)
            {
                bron.IsNieuw = false;
                bron.IsGewijzigd = false;
            }

            return bron;
        }
        /// <summary>
        /// Filters the whole cached list on ParentId and builds a new list on each call.
        /// </summary>
        public List<Bron> GetBronnenFromCache(int mapId)
        {
            return dataCache.Data.Bronnen.Where(bron => bron.ParentId == mapId)
                .ToList();
        }

        #endregion


        private async Task<List<Bron>> GetMagisterBronnenFromMap(int personId, Bron bron)
        {
            List<BronDto> result;
            // With Id 0 the root folders are fetched and returned straight from the mapper,
            // without merging into the cache or touching any flags.
            if (bron?.Id == 0)
            {
                var response = await requestProvider.GetAsync<BronnenResponse>(EndPoints.GetBronMappen(personId));
                result = response.Items;
                return BronMapper.ToModel(result);
            }
            else
            {
                result = await requestProvider.GetAsync<BronnenResponse>(EndPoints.GetBronnenFromMap(personId, bron.Id))
                    .Select(response => response.Items);

                // Stamps each DTO with the folder's Id before mapping, since the result is read
                // back from the cache by ParentId below.
                result.ForEach(f => f.ParentId = bron.Id);
            }

            var models = BronMapper.ToModel(result);

            MergeBronnenInCache(models, bron.Id);
            return GetBronnenFromCache(bron.Id);
        }

        #region Cache methods.

        private void MergeBronInCache(Bron bron)
        {
            dataCache.Data.InsertOrReplaceBron(bron);
        }
        /// <summary>
        /// Example: cached children {1, 2} and fetched {2, 3} give delete 1, change 2, insert 3;
        /// with nothing cached, every fetched Id is inserted. All three steps share one syncDate,
        /// and any failure is reported as a warning and rethrown as a ProviderException.
        /// </summary>
        private void MergeBronnenInCache(List<Bron> serviceData, int mapId)
        {
            var syncDate = DateTime.UtcNow;
            var deleteIds = new List<int>();
            var changeIds = new List<int>();
            var insertIds = new List<int>();

            // Only children of mapId are diffed, so items under other parents are never marked for
            // deletion here.
            var collection = GetBronnenFromCache(mapId);
            var collectionIds = collection.Select(item => item.Id).ToList();
            var serviceDataIds = serviceData.Select(item => item.Id).ToList();

            if (collection.Any())
            {
                deleteIds = collection.Where(item => !serviceDataIds.Contains(item.Id)).Select(item => item.Id).ToList();
                changeIds = collection.Where(item => serviceDataIds.Contains(item.Id)).Select(i => i.Id).ToList();

                insertIds = serviceData.Where(item => !collectionIds.Contains(item.Id)).Select(i => i.Id).ToList();
            }
            else
            {
                insertIds = serviceData.Select(item => item.Id).ToList();
            }

            try
            {
                UpdateDeletedBronnenInCache(deleteIds, syncDate);
                UpdateChangedBronnenInCache(collection, serviceData, changeIds, syncDate);
                InsertNewBronnenInCache(collection, serviceData, insertIds, syncDate);
            }
            catch (System.Exception e)
            {
                Helper.Helpers.ReportWarning(e, "Bronnen", $"{nameof(BronnenProvider)}.{nameof(MergeBronnenInCache)}");
                throw new ProviderException(ProviderResources.ERROR_OPDRACHTEN_OPHALEN, e, ProviderExceptionSeverity.Error);
            }
        }

        private void UpdateDeletedBronnenInCache(List<int> deleteIds, DateTime syncDate)
        {
            foreach (var id in deleteIds)
            {
                // Find searches the whole cache, so the first Bron with this Id is removed
                // whatever its parent.
                var bron = dataCache.Data.Bronnen.Find(bron => bron.Id == id);
                dataCache.Data.Bronnen.Remove(bron);
            }
        }
        private void UpdateChangedBronnenInCache(List<Bron> collection, List<Bron> newData, List<int> changeIds, DateTime syncDate)
        {
            var comparer = new BronComparer();

            foreach (var id in changeIds)
            {
                var oldBron = collection.First(item => item.Id == id);
                var newBron = newData.First(item => item.Id == id);

                newBron.LastSynchronized = syncDate;
                oldBron.LastSynchronized = syncDate;

                // When the comparer finds a difference, the incoming Bron is flagged as changed;
                // otherwise the old flags are carried over, so a Bron still marked new or changed
                // keeps that mark until it is read through GetBronFromCache.
                if (!comparer.Equals(oldBron, newBron))
                {
                    newBron.IsGewijzigd = true;
                    newBron.IsNieuw = false;
                    newBron.IsVerwijderd = false;
                }
                else
                {
                    newBron.IsGewijzigd = oldBron.IsGewijzigd;
                    newBron.IsNieuw = oldBron.IsNieuw;
                    newBron.IsVerwijderd = oldBron.IsVerwijderd;
                }

                // Only the local variable is reassigned; the cache entry itself is swapped for the
                // incoming instance by InsertOrReplaceBron.
                oldBron = newBron;
                dataCache.Data.InsertOrReplaceBron(oldBron);
            }
        }
        private void InsertNewBronnenInCache(List<Bron> collection, List<Bron> serviceData, List<int> insertIds, DateTime syncDate)
        {
            // True when the parent already had cached children: filling an empty folder for the
            // first time marks nothing as new, while a later sync that adds Id 7 to a filled
            // folder flags Id 7 as new.
            bool initial = collection.Any();

            foreach (var bronId in insertIds)
            {
                var newBron = serviceData.First(item => item.Id == bronId);

                newBron.IsNieuw = initial;
                newBron.IsGewijzigd = false;
                newBron.IsVerwijderd = false;

                newBron.LastSynchronized = syncDate;
                dataCache.Data.InsertOrReplaceBron(newBron);
            }
        }
        #endregion
    }
}
