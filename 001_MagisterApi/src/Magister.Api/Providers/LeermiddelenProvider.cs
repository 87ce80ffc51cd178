using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api.Comparer;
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

namespace Magister.Api.Providers
{
    /// <summary>
    /// Class that handles Leermiddelen requests with synchronisation caching
    /// </summary>
    public class LeermiddelenProvider: ILeermiddelenProvider
    {
        #region Attributes

        /// <summary>
        /// The request provider will do all the http calls and check if user is authenticated
        /// </summary>
        private readonly IRequestProviderActiveUserAccount requestProvider;

        private readonly IDataCache dataCache;

        #endregion

        #region Constructor

        public LeermiddelenProvider(IRequestProviderActiveUserAccount requestProvider, IDataCache dataCache)
        {
            this.requestProvider = requestProvider;
            this.dataCache = dataCache;
        }

        #endregion

        #region Public methods

        /// <inheritdoc />
        public async Task<List<Leermiddel>> GetLeermiddelenAsync(int personId)
        {
            // Only digital material is kept, so anything else already in the cache is absent from
            // serviceData and gets deleted by the merge.
            var serviceData = LeermiddelMapper.ToModel((await GetLeermiddelenAysnc(personId)).FindAll(leermiddel => leermiddel.MateriaalType == MateriaalType.Digitaal));

            MergeLeermiddelenInCache(serviceData);

            // The merged cache is returned rather than serviceData, so callers see the
            // IsNieuw/IsGewijzigd flags computed during the merge.
            return GetLeermiddelenFromCache();
        }


        /// <inheritdoc />
        public List<Leermiddel> GetLeermiddelenFromCache()
        {
            return dataCache.Data.Leermiddelen;
        }


        public async Task<Uri> GetRedirectUrlAsync(string link)
        {
            var redirect = await requestProvider.GetAsyncNoAutoRedirecting<HttpResponseMessage>(link);
            // Location is null when the response has no Location header, for example when no
            // redirect was returned.
            return redirect.Headers.Location;
        }

        #endregion

        #region Private methods

        private async Task<List<LeermiddelenDto>> GetLeermiddelenAysnc(int persoonId)
        {
            var response =  await requestProvider.GetAsync<LeermiddelenResponse>(EndPoints.GetLeermiddelenGetEndpoint(persoonId));
            return response.Items;
        }

        /// <summary>
        /// Merge the new data with the collection of the cache.
        /// Old data that didn't make it into the service response will be removed from the cache
        /// </summary>
        /// <param name="serviceData"></param>
        private void MergeLeermiddelenInCache(List<Leermiddel> serviceData)
        {
            //Get synchronizing datetime now
            var synchronizedOn = DateTime.UtcNow;

            //Create list for Id's to get deleted, changed or get added
            var idsToDelete = new List<string>();
            var idsToChange = new List<string>();
            var idsToAdd = new List<string>();

            //Get our old collection
            var leermiddelen = GetLeermiddelenFromCache();

            // Lists give a linear Contains, so the queries below cost local count times remote
            // count comparisons.
            var localIds = leermiddelen.Select(item => item.EAN).ToList();
            var remoteIds = serviceData.Select(item => item.EAN).ToList();

            //Query to check if our local collection has leermiddelen
            if (leermiddelen.Any())
            {
                //Query to see which leermiddel get removed
                // it's  in my collection and not in my response
                idsToDelete = leermiddelen.Where(item => !remoteIds.Contains(item.EAN)).Select(item => item.EAN).ToList();

                //Query to see which leermiddel get changed
                idsToChange = leermiddelen.Where(item => remoteIds.Contains(item.EAN)).Select(i => i.EAN).ToList();

                //Query to see which leermiddel get added
                //it's in my response and not in my collection
                idsToAdd = serviceData.Where(item => !localIds.Contains(item.EAN)).Select(i => i.EAN).ToList();
            }
            else
            {
                //No entry's found in our local collection, so need to add entry's for all saved leermiddelen
                idsToAdd = serviceData.Select(item => item.EAN).ToList();
            }

            // Only the cache writes are wrapped; a failing fetch in GetLeermiddelenAsync
            // propagates before the merge begins.
            try
            {
                // Deletes run before changes and inserts, so every removal is applied before any
                // item is written back.
                UpdateDeletedLeermiddelenInCache(idsToDelete, synchronizedOn);
                UpdateChangedLeermiddelenInCache(leermiddelen, serviceData, idsToChange, synchronizedOn);
                InsertNewLeermiddelenInCache(leermiddelen, serviceData, idsToAdd, synchronizedOn);
            }
            catch (Exception ex)
            {
                Helper.Helpers.ReportWarning(ex, "Leermiddelen", $"{nameof(LeermiddelenProvider)}.{nameof(MergeLeermiddelenInCache)}");
                // The original exception is logged first and then kept as the inner exception of
                // the ProviderException.
                throw new ProviderException(ProviderResources.ERROR_LEERMIDDELEN_OPHALEN, ex, ProviderExceptionSeverity.Error);
            }
        }

        /// <summary>
        /// Update deleted leermiddelen
        /// </summary>
        /// <param name="deleteEANs">A list with EAN's that need to be updated</param>
        /// <param name="syncDate">Date of sync</param>
        private void UpdateDeletedLeermiddelenInCache(List<string> deleteEANs, DateTime syncDate)
        {
            foreach (var ean in deleteEANs)
            {
                // Find yields null when no item has this EAN; List.Remove then returns false
                // without throwing.
                dataCache.Data.Leermiddelen.Remove(dataCache.Data.Leermiddelen.Find(leermiddel => leermiddel.EAN == ean));
            }
        }

        /// <summary>
        /// Update changed leermiddelen
        /// </summary>
        /// <param name="collection">Collection of all locally stored leermiddelen</param>
        /// <param name="newData">List with all fetched leermiddelen</param>
        /// <param name="changeEANs">A list with EAN's that need to be updated</param>
        /// <param name="syncDate">Date of sync</param>
        private void UpdateChangedLeermiddelenInCache(List<Leermiddel> collection, List<Leermiddel> newData, List<string> changeEANs, DateTime syncDate)
        {
            var comparer = new LeermiddelComparer();

            foreach (var ean in changeEANs)
            {
                // First cannot fail here because changeEANs holds only EANs present in both lists;
                // a duplicate EAN resolves to its first occurrence.
                var currentLeermiddel = collection.First(item => item.EAN == ean);
                var serviceCollectionLeermiddel = newData.First(item => item.EAN == ean);

                // Both sides get the same sync time before comparing, so that field is equal on
                // both and cannot by itself count as a change.
                serviceCollectionLeermiddel.LastSynchronized = syncDate;
                currentLeermiddel.LastSynchronized = syncDate;

                //Compare with the LeermiddelComparer
                if (!comparer.Equals(currentLeermiddel, serviceCollectionLeermiddel))
                {
                    serviceCollectionLeermiddel.IsGewijzigd = true;
                    serviceCollectionLeermiddel.IsNieuw = false;
                    serviceCollectionLeermiddel.IsVerwijderd = false;
                }
                else
                {
                    // An unchanged item carries over its cached flags, so an IsNieuw or
                    // IsGewijzigd mark persists across later syncs until the data changes again.
                    serviceCollectionLeermiddel.IsGewijzigd = currentLeermiddel.IsGewijzigd;
                    serviceCollectionLeermiddel.IsNieuw = currentLeermiddel.IsNieuw;
                    serviceCollectionLeermiddel.IsVerwijderd = currentLeermiddel.IsVerwijderd;
                }

                // Reassigning the local only drops the old reference; the cache is updated by
                // InsertOrReplaceLeermiddel below.
                currentLeermiddel = serviceCollectionLeermiddel;

                dataCache.Data.InsertOrReplaceLeermiddel(currentLeermiddel);
            }
        }

        /// <summary>
        /// Method to insert new leermiddelen
        /// </summary>
        /// <param name="collection">Collection of all locally stored leermiddelen</param>
        /// <param name="serviceData">List with all fetched leermiddelen</param>
        /// <param name="insertEANs">A list with EAN's that need to be updated</param>
        /// <param name="syncDate">Date of sync</param>
        private void InsertNewLeermiddelenInCache(List<Leermiddel> collection, List<Leermiddel> serviceData, List<string> insertEANs, DateTime syncDate)
        {
            var isCacheOnChanges = collection.Any();

            foreach (var ean in insertEANs)
            {
                var leermiddel = serviceData.First(item => item.EAN == ean);

                // Items count as new only when the cache already held entries; the very first fill
                // marks nothing as new.
                leermiddel.IsNieuw = isCacheOnChanges;
                leermiddel.IsGewijzigd = false;
                leermiddel.IsVerwijderd = false;
                leermiddel.LastSynchronized = syncDate;

                dataCache.Data.InsertOrReplaceLeermiddel(leermiddel);
            }
        }
        #endregion
    }
}
