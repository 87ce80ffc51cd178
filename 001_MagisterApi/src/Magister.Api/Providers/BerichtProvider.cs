/*
 * Keeps a local cache of message folders and messages in step with a remote service. Each read
 * method takes a Source. Internal answers from dataCache alone. External first fetches through
 * requestProviderActiveUserAccount, merges the result into dataCache.Data and then answers from
 * the cache. List merges sort ids into delete, change and insert sets, apply them in that order,
 * and carry over cached fields the service response lacks. Changes go to the service first; most
 * then update the cache and publish an Add, Update or Remove message through messengerService
 * carrying the changed object.
 */
using DravaRel.Utils;
using Magister.Api.Comparer;
using Magister.Api.Enum;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Base;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Magister.Api.Providers
{
    public class BerichtProvider : IBerichtProvider
    {
        /// <summary>
        /// Folder id used to ask the service for the unread count and to pick the folder whose
        /// OngelezenBerichten gets that count.
        /// </summary>
        private const int POSTVAKIN_MAPID = 1;

        private const int VERZONDEN_ITEMS_MAPID = 2;
        /// <summary>
        /// Folder id that switches GetBerichtAsync to the GetMededeling endpoint instead of
        /// GetBericht.
        /// </summary>
        private const int MEDEDELINGEN_MAPID = 4;

        /// <summary>
        /// Performs every remote GET, POST, PUT and DELETE in this provider; the persoonId or
        /// personId passed to each public method only selects the endpoint path.
        /// </summary>
        private readonly IRequestProviderActiveUserAccount requestProviderActiveUserAccount;
        /// <summary>
        /// Shared cache whose Data.Berichten and Data.BerichtMappen lists are read by the Internal
        /// paths and rewritten by the External merges.
        /// </summary>
        private readonly IDataCache dataCache;
        private readonly IMessengerService messengerService;

        public BerichtProvider(IRequestProviderActiveUserAccount requestProvider, IDataCache dataCache, IMessengerService messengerService)
        {
            // Each dependency is required; a null argument throws ArgumentNullException naming the
            // parameter before any field is usable.
            requestProviderActiveUserAccount = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.dataCache = dataCache ?? throw new ArgumentNullException(nameof(dataCache));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
        }

        /// <summary>
        /// Ophalen van alle berichtmappen uit de agenda internet service
        /// </summary>
        /// <returns>List<T>(BerichtMap)</returns>
        public async Task<List<BerichtMap>> GetMappenAsync(int? parentMapId, Magister.Api.Enum.Source source, int persoonId)
        {
            // Any Source value other than Internal or External yields an empty list without
            // touching the cache or the service.
            switch (source)
            {
                case Magister.Api.Enum.Source.Internal:
                    return ReturnBerichtenMappen();

                case Magister.Api.Enum.Source.External:
                    // Het aantal ongelezen berichten moet apart worden opgeladen
                    {
                        // When parentMapId is null the interpolation gives an empty string, so the
                        // request asks for the folders with no parent filter.
                        var mappenDto = await requestProviderActiveUserAccount.GetAsync<MappenDto>(EndPoints.GetMappen(persoonId, $"{parentMapId}" ?? string.Empty));
                        // The unread total comes from a second request on the inbox id and is read
                        // from TotalCount, not from the folder list itself.
                        var mappenDtoOngelezen = await requestProviderActiveUserAccount.GetAsync<MappenDto>(EndPoints.GetAantalOngelezenInMap(persoonId, POSTVAKIN_MAPID));

                        var total = mappenDtoOngelezen.TotalCount;
                        var mappen = BerichtMapper.ToModel(mappenDto.Items);
                        // If the inbox is not among the returned top-level folders, Find gives
                        // null and the unread total is simply not applied.
                        var postvakIn = mappen.Find(map => map.Id == POSTVAKIN_MAPID);
                        if (postvakIn != null)
                        {
                            postvakIn.OngelezenBerichten = total;
                        }

                        // Subfolders are gathered in a separate list and added after the loop,
                        // because adding to mappen while it is being enumerated would throw
                        // InvalidOperationException.
                        var mappenToAdd = new List<BerichtMap>();
                        foreach (var map in mappen)
                        {
                            // One extra request per top-level folder, plus one per folder found
                            // beneath it; leaves still cost one request each.
                            var submappenTmp = await GetSubMappenASyncRecursive(persoonId, map);
                            mappenToAdd.AddRange(submappenTmp);
                        }

                        mappen.AddRange(mappenToAdd);

                        // After this merge, cached folders whose ids the service no longer returns
                        // are removed, so the cache mirrors the full tree just fetched.
                        MergeBerichtMappenInCache(mappen);

                        return ReturnBerichtenMappen();
                    }

                default:
                    return new List<BerichtMap>();
            }
        }

        /// <summary>
        /// Depth-first walk that returns all descendants of map as a flat list, direct children
        /// first, then each child's own descendants. For example, if A has children B and C and B
        /// has child D, the result is [B, C, D]. With A.Level 0, B and C get Level 1 and D gets
        /// Level 2.
        /// </summary>
        private async Task<List<BerichtMap>> GetSubMappenASyncRecursive(int persoonId, BerichtMap map)
        {
            var mappen = new List<BerichtMap>();

            var mappenDto = await requestProviderActiveUserAccount.GetAsync<MappenDto>(EndPoints.GetMappen(persoonId, $"{map.Id}"));
            var mappenTmp = BerichtMapper.ToModel(mappenDto.Items);

            // Er zijn submappen gevonden, haal deze submapppen op
            // en ga verder met de rest van de submappen
            if (mappenTmp.Count > 0)
            {
                // Set only when children exist; for a leaf HasChildren is left as the mapper
                // produced it.
                map.HasChildren = true;

                mappen.AddRange(mappenTmp);

                foreach (var tmpMap in mappenTmp)
                {
                    // Level is always relative to the parent passed in, so top-level folders keep
                    // whatever Level the mapper gave them.
                    tmpMap.Level = map.Level + 1;

                    mappen.AddRange(await GetSubMappenASyncRecursive(persoonId, tmpMap));
                }
            }

            return mappen;
        }

        /// <summary>
        /// Ophalen van alle berichten uit de agenda internet service
        /// </summary>
        /// <returns>List<T>(Berichten)</returns>
        public async Task<List<Bericht>> GetBerichtenAsync(int mapId, Magister.Api.Enum.Source source, int persoonId)
        {
            // Both the Internal and External paths return the cached messages whose MapId equals
            // mapId; External just refreshes them first.
            switch (source)
            {
                case Magister.Api.Enum.Source.Internal:
                    return ReturnBerichtenFromMap(mapId);

                case Magister.Api.Enum.Source.External:
                    var berichtenDto = await requestProviderActiveUserAccount.GetAsync<BerichtenDto>(EndPoints.GetBerichten(persoonId, mapId));

                    // Merging is limited to the given folder, so messages cached for other folders
                    // are neither deleted nor changed here.
                    MergeBerichtenInCache(BerichtMapper.ToModel(berichtenDto.Items), mapId);

                    return ReturnBerichtenFromMap(mapId);

                default:
                    return new List<Bericht>();
            }
        }

        /// <summary>
        /// Haal een bericht op via Id uit de cache
        /// </summary>
        /// <param name="id">Id van het bericht</param>
        /// <returns>Bericht model</returns>
        public Bericht GetBerichtFromCache(int id)
        {
            // No matching id yields null; no request is made.
            return this.dataCache.Data.Berichten.Find(b => b.Id == id);
        }

        /// <summary>
        /// Ophalen van een bericht
        /// </summary>
        /// <param name="id">Id van het bericht</param>
        /// <param name="mapId">Map Id van het bericht, indien nodig</param>
        /// <returns>Bericht model</returns>
        public async Task<Bericht> GetBerichtAsync(int id, int mapId, Magister.Api.Enum.Source source, int personId)
        {
            // Unknown Source values return a new empty Bericht rather than null.
            switch (source)
            {
                case Magister.Api.Enum.Source.Internal:
                    return this.dataCache.Data.Berichten.Find(b => b.Id == id);

                case Magister.Api.Enum.Source.External:
                    BerichtDto berichtDto;

                    // Announcements use their own endpoint; every other folder id, including zero,
                    // goes through GetBericht.
                    if (mapId == MEDEDELINGEN_MAPID)
                    {
                        berichtDto = await requestProviderActiveUserAccount.GetAsync<BerichtDto>(EndPoints.GetMededeling(personId, id));
                    }
                    else
                    {
                        berichtDto = await requestProviderActiveUserAccount.GetAsync<BerichtDto>(EndPoints.GetBericht(personId, id));
                    }

                    // The cached copy, possibly null, supplies the fields the single-item response
                    // does not fill.
                    var oldItem = this.dataCache.Data.Berichten.Find(b => b.Id == id);
                    var newItem = MergeBerichtInCache(BerichtMapper.ToModel(berichtDto), oldItem);

                    return newItem;

                default:
                    return new Model.Bericht();
            }
        }

        /// <summary>
        /// Een bericht versturen
        /// </summary>
        /// <param name="bericht">Een valid bericht model</param>
        /// <returns>bool</returns>
        public async Task<bool> VerstuurBerichtAsync(Bericht bericht, int personId)
        {
            BerichtDto response;

            // Validation runs on the mapped DTO, so the subject check sees the value after
            // mapping.
            var dto = Magister.Api.Model.Mapper.BerichtMapper.ToDto(bericht);

            // Null, empty and whitespace-only subjects are rejected with a ProviderException
            // before any request is sent.
            if (string.IsNullOrWhiteSpace(dto.Onderwerp))
            {
                // Een bericht moet wel een onderwerp hebben
                throw new ProviderException(ProviderResources.ERROR_BERICHT_INVALID_ONDERWERP, null, ProviderExceptionSeverity.Error);
            }
            else
            {
                response = await requestProviderActiveUserAccount.PostAsync<BerichtDto>(EndPoints.PostBericht(personId), dto);
            }

            BerichtMapper.ToModel(response).Begin = bericht.Begin;

            // The published object is the caller's bericht, not the service response, and the
            // cache is not updated here.
            messengerService.Send(this, MessageType.Add.ToString(), bericht);

            // Returns true whenever the post completes without throwing; failures surface only as
            // exceptions from the request provider.
            return true;
        }

        /// <summary>
        /// Een bericht wijzigen
        /// </summary>
        /// <param name="bericht">Een valid bericht model</param>
        /// <returns>bool chanched</returns>
        public async Task<bool> WijzigBerichtAsync(Bericht bericht, int personId)
        {
            var dto = Magister.Api.Model.Mapper.BerichtMapper.ToDto(bericht);
            var response = await requestProviderActiveUserAccount.PutAsync<System.Net.Http.HttpResponseMessage>(EndPoints.PutBericht(personId, bericht.Id), dto);

            // The cache is updated and the Update message sent whatever status the PUT returned;
            // only the returned bool reflects that status.
            this.dataCache.Data.InsertOrReplaceBericht(bericht);

            this.messengerService.Send(this, MessageType.Update.ToString(), bericht);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Een bericht verwijderen
        /// </summary>
        /// <param name="bericht">Het te verwijderen bericht</param>
        /// <returns>bool</returns>
        public async Task<bool> DeleteBerichtAsync(Bericht bericht, int personId)
        {
            // The remote result is only inspected for the return value; cache removal and the
            // Remove message follow regardless of status.
            var statusCode = await requestProviderActiveUserAccount.DeleteAsync<System.Net.Http.HttpResponseMessage>(EndPoints.DeleteBericht(personId, bericht.Id));

            // Bericht uit cache verwijderen
            this.dataCache.Data.RemoveBericht(bericht);

            this.messengerService.Send(this, MessageType.Remove.ToString(), bericht);

            return statusCode.IsSuccessStatusCode;
        }

        /// <summary>
        /// Zet bericht op gelezen = true voor Magister.
        /// </summary>
        /// <param name="bericht">Bericht.</param>
        /// <param name="status">Status.</param>
        public async Task<bool> SetGelezenStatusBerichtAsync(Bericht bericht, bool status, int personId)
        {
            // The passed object is changed before the request, so callers holding it see the new
            // flags even if the PUT fails. Example: status true gives IsGelezen true and IsNieuw
            // false.
            bericht.IsGelezen = status;
            bericht.IsNieuw   = !status;

            var dto = Magister.Api.Model.Mapper.BerichtMapper.ToDto(bericht);
            var response = await requestProviderActiveUserAccount.PutAsync<System.Net.Http.HttpResponseMessage>(EndPoints.PutBericht(personId, bericht.Id), dto);

            // Full message DTO is sent via PutBericht, so any other edits on bericht are sent
            // along with the read flag.
            this.dataCache.Data.InsertOrReplaceBericht(bericht);

            messengerService.Send(this, MessageType.Update.ToString(), bericht);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Haalt de berichtenmappen op, uit de api, en voegt deze toe aan de ongelezten.
        /// </summary>
        /// <returns>The mappen interneral with external ongelezen aantal for postvak in.</returns>
        public async Task<List<BerichtMap>> GetMappenInternalWithExternalOngelezenAantalForPostvakIn(int persoonId)
        {
            // Only the unread count is fetched; the folder list itself comes from the cache.
            var response = await requestProviderActiveUserAccount.GetAsync<MappenDto>(EndPoints.GetAantalOngelezenInMap(persoonId, POSTVAKIN_MAPID));
            // ToList makes a new list, so the Remove and Add below change only this copy and not
            // the cached list's order or contents.
            var mappenLijst = this.ReturnBerichtenMappen().ToList();
            var total = response.TotalCount;

            var map = mappenLijst.Find(m => m.Id == POSTVAKIN_MAPID);
            // The found folder is the cached instance, so the cache entry also gets the new unread
            // total.
            map.OngelezenBerichten = total;
            var clone = map.Clone();

            // The cached instance is swapped for map.Clone() in the returned copy, and that clone
            // is placed at the end of the list.
            mappenLijst.Remove(map);
            mappenLijst.Add(clone);

            return mappenLijst;
        }

        /// <summary>
        /// Maakt een nieuwe map aan in de hoofdmap.
        /// </summary>
        /// <returns>The map with name async.</returns>
        /// <param name="name">Name.</param>
        /// <param name="personId">Person identifier.</param>
        public async Task<List<BerichtMap>> CreateMapWithNameAsync(string name, int personId)
        {
            // Null or empty names are rejected; a name of only spaces passes and is sent.
            if ( string.IsNullOrEmpty(name) )
            {
                throw new ProviderException(ProviderResources.ERROR_BERICHT_INVALID_ONDERWERP, null, ProviderExceptionSeverity.Error);
            }

            var mapPost = new MapPostDto
            {
                ParentId  = 1,
                Naam      = name,
                PersoonId = personId
            };

            var result = await requestProviderActiveUserAccount.PostAsync<MapDto>(EndPoints.PostBerichtMap(personId), mapPost);

            // Level is set on the DTO before mapping, so the new folder enters the cache as a
            // first-level folder.
            result.Level = 1;

            this.dataCache.Data.InsertOrReplaceBerichtMap(BerichtMapper.ToModel(result));

            // Returns the full cached folder list, not just the created folder; no message is
            // published for the creation.
            return this.dataCache.Data.BerichtMappen;
        }

        /// <summary>
        /// Wijzigt een bestaande map.
        /// </summary>
        /// <returns>The map async.</returns>
        /// <param name="map">Map.</param>
        /// <param name="personId">Person identifier.</param>
        public async Task<bool> WijzigMapAsync(BerichtMap map, int personId)
        {
            var dto = Magister.Api.Model.Mapper.BerichtMapper.ToDto(map);
            // Like message edits, the cache and the Update message below follow the PUT regardless
            // of its status code.
            var response = await this.requestProviderActiveUserAccount.PutAsync<System.Net.Http.HttpResponseMessage>(EndPoints.PutBerichtMap(personId), dto);

            this.dataCache.Data.InsertOrReplaceBerichtMap(map);

            this.messengerService.Send(this, MessageType.Update.ToString(), map);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Verwijderd een bestaande map
        /// </summary>
        /// <returns>The map async.</returns>
        /// <param name="map">Map.</param>
        /// <param name="personId">Person identifier.</param>
        public async Task<bool> DeleteMapAsync(BerichtMap map, int personId)
        {
            // Only the folder itself is removed from the cache; cached messages with this MapId
            // stay until a later merge of that folder.
            var statusCode = await this.requestProviderActiveUserAccount.DeleteAsync<System.Net.Http.HttpResponseMessage>(EndPoints.DeleteMap(personId, map.Id));

            // map uit cache verwijderen
            this.dataCache.Data.RemoveBerichtMap(map);

            this.messengerService.Send(this, MessageType.Remove.ToString(), map);

            return statusCode.IsSuccessStatusCode;
        }


        /// <summary>
        /// Return the mapname of te mapId
        /// </summary>
        /// <returns>mapname</returns>
        /// <param name="mapId">mapId</param>
        public string MapNaam(int mapId)
        {
            // Looks up the first cached folder with this id; only the cache is consulted, never
            // the service.
            var mapName = dataCache.Data.BerichtMappen.FirstOrDefault(x => x.Id == mapId).Naam;
            return mapName ;
        }

        # region private helpers

        /// <summary>
        /// FindAll returns a new list, so callers can change the cache while iterating over this
        /// result.
        /// </summary>
        private List<Bericht> ReturnBerichtenFromMap(int mapId)
        {
            var berichtenInCache = dataCache.Data.Berichten.FindAll(bericht => bericht.MapId == mapId);

            return berichtenInCache;
        }

        /// <summary>
        /// Hands out whatever dataCache.Data.BerichtMappen yields; the folder merge below reads and
        /// changes through this same reference.
        /// </summary>
        private List<BerichtMap> ReturnBerichtenMappen()
        {
            var mappenInCache = dataCache.Data.BerichtMappen;
            return mappenInCache;
        }

        /// <summary>
        /// Returns the object that was stored, so GetBerichtAsync returns exactly what the cache
        /// now holds.
        /// </summary>
        private Bericht MergeBerichtInCache(Bericht newBericht, Bericht oldBericht)
        {
            // The timestamp is taken in UTC at merge time, not from the service data.
            newBericht.LastSynchronized = DateTime.UtcNow;

            // afzender is niet vanuit de webservice opgehaald, dit zit er apart in dus resetten we
            // dit hier om te voorkomen dat deze gegevens niet werden geladen uit de db.
            if (oldBericht != null)
            {
                newBericht.Afzender  = oldBericht.Afzender;
                newBericht.Ontvangers = oldBericht.Ontvangers;
                newBericht.Begin     = oldBericht.Begin;
                newBericht.Einde     = oldBericht.Einde;
            }

            dataCache.Data.InsertOrReplaceBericht(newBericht);

            return newBericht;
        }

        /// <summary>
        /// Sorts ids into three sets against the cached messages of one folder. Example: cache ids
        /// {1, 2, 3} and service ids {2, 3, 4} give delete [1], change [2, 3], insert [4]. With an
        /// empty cache every service id is inserted and nothing is deleted or changed.
        /// </summary>
        private void MergeBerichtenInCache(List<Bericht> serviceData, int mapId)
        {
            var deleteItems = new List<Bericht>();
            var changeIds   = new List<int>();
            var insertIds   = new List<int>();


            // This is a snapshot from FindAll, so removing deleted items from the cache later does
            // not disturb the lookups on it.
            var berichtenInCache = ReturnBerichtenFromMap(mapId);

            var collectionIds  = berichtenInCache.Select(item => item.Id);
            var serviceDataIds = serviceData.Select(item => item.Id);

            if (berichtenInCache.Any())
            {
                // The ToList calls evaluate the lazy id queries here, before any step below
                // changes the cache.
                deleteItems = berichtenInCache.Where(item => !serviceDataIds.Contains(item.Id)).ToList();
                changeIds   = berichtenInCache.Where(item =>  serviceDataIds.Contains(item.Id)).Select(i => i.Id).ToList();
                insertIds   = serviceData.Where(item => !collectionIds.Contains(item.Id)).Select(i => i.Id).ToList();
            }
            else
            {
                insertIds = serviceData.Select(item => item.Id).ToList();
            }

            // Hier begint de transactie
            try
            {
                // Deletes run first, then changes, then inserts; changes and inserts use the
                // snapshot and the service list, not the cache after deletion.
                this.UpdateDeletedBerichtInDb(deleteItems);
                this.UpdateChangedBerichtenInDb(berichtenInCache, serviceData, changeIds);
                this.InsertNewBerichtInDb(berichtenInCache, serviceData, insertIds);
            }
            catch (Exception exception)
            {
                // Any failure in the three steps is logged as a warning and rethrown as a
                // ProviderException with Warning severity, keeping the original as inner
                // exception.
                Helper.Helpers.ReportWarning(exception, "Berichten", "MergeBerichtenInDb: Exception in transactie, rollback moet hebben plaats gevonden.");
                throw new Providers.Base.ProviderException(ProviderResources.ERROR_BERICHTEN_OPHALEN, exception, ProviderExceptionSeverity.Warning);
            }
        }

        private void InsertNewBerichtInDb(List<Bericht> collection, List<Bericht> serviceData, List<int> insertIds)
        {
            foreach (var id in insertIds)
            {
                // Get corresponding item from service data collection and update records in database
                var item = serviceData.First(item2 => item2.Id == id);

                item.LastSynchronized = DateTime.Now;
                // A new message counts as new exactly when it is unread.
                item.IsNieuw = !item.IsGelezen;

                this.dataCache.Data.Berichten.Add(item);
            }
        }

        private void UpdateDeletedBerichtInDb(List<Bericht> deletedItems)
        {
            foreach (var item in deletedItems)
            {
                // Removal uses the snapshot's object instances, which are the same references held
                // in the cache list.
                this.dataCache.Data.Berichten.Remove(item);
            }
        }

        /// <summary>
        /// Update changed berichten (op basis is dit lastSynchronized datum anders)
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="newData"></param>
        /// <param name="changeIds"></param>
        private void UpdateChangedBerichtenInDb(List<Bericht> collection, List<Bericht> newData, List<int> changeIds)
        {
            // For each id present on both sides the service object replaces the cached one, with
            // selected cached fields kept.
            foreach (var id in changeIds)
            {
                // Get corresponding item from collection and update records in database
                var oldItem = collection.First(item => item.Id == id);

                // Get corresponding item from new service data collection and update records in database
                var newItem = newData.First(item => item.Id == id);

                newItem.LastSynchronized = DateTime.UtcNow;
                // Sender and recipients always come from the cached copy, so the list response
                // never overwrites them.
                newItem.Afzender = oldItem.Afzender;
                newItem.Ontvangers = oldItem.Ontvangers;

                // Only an exactly empty body falls back to the cached body; a null body from the
                // service is kept as null.
                if (newItem.Inhoud == string.Empty)
                {
                    newItem.Inhoud = oldItem.Inhoud;
                }

                // When the service says there are attachments, the cached attachment list is kept
                // instead of the service one.
                if ( newItem.HeeftBijlagen )
                {
                    newItem.Bijlagen = oldItem.Bijlagen;
                }

                // IsNieuw is recomputed from the read state, so a message read elsewhere stops
                // being new here.
                newItem.IsNieuw = !newItem.IsGelezen;

                this.dataCache.Data.InsertOrReplaceBericht(newItem);
            }
        }

        /// <summary>
        /// Merge de nieuwe data met bestaande data.
        /// Bestaande data wordt geupdate, nieuwe wordt toegevoegd, en weg gevallen data wordt verwijderd
        /// </summary>
        /// <param name="serviceData">Berichtenmappen uit de service</param>
        private void MergeBerichtMappenInCache(List<BerichtMap> serviceData)
        {
            var deleteItems = new List<BerichtMap>();
            var changeIds   = new List<int>();
            var insertIds   = new List<int>();

            // Unlike the message merge this is the cached list itself, so the delete and insert
            // steps change the same list that is passed on as collection.
            var mappenInCache = ReturnBerichtenMappen();

            var collectionIds  = mappenInCache.Select(item => item.Id);
            var serviceDataIds = serviceData.Select(item => item.Id);

            // Same three-way split as for messages, but across all cached folders, since the
            // folder merge always works on the full tree.
            if (mappenInCache.Any())
            {
                deleteItems = mappenInCache.Where(item => !serviceDataIds.Contains(item.Id)).ToList();
                changeIds   = mappenInCache.Where(item =>  serviceDataIds.Contains(item.Id)).Select(i => i.Id).ToList();
                insertIds   = serviceData.Where(item => !collectionIds.Contains(item.Id)).Select(i => i.Id).ToList();
            }
            else
            {
                insertIds = serviceData.Select(item => item.Id).ToList();
            }

            // Hier begint de transactie
            try
            {
                // Deletes happen first, so the change step's lookup in collection only sees
                // folders that survived; change ids never include deleted ones.
                this.UpdateDeletedBerichtMappenInDb(deleteItems);
                this.UpdateChangedBerichtMappenInDb(mappenInCache, serviceData, changeIds);
                this.InsertNewBerichtMapInDb(mappenInCache, serviceData, insertIds);
            }
            catch (Exception exception)
            {
                // Wrapped as a ProviderException with the folder-specific resource message and
                // Warning severity, keeping the original exception as inner exception.
                Helper.Helpers.ReportWarning(exception, "Berichten", "MergeBerichtMappenenInDb: Exception in transactie, rollback moet hebben plaats gevonden.");
                throw new Providers.Base.ProviderException(ProviderResources.ERROR_MAPPEN_OPHALEN, exception, ProviderExceptionSeverity.Warning);
            }
        }

        private void InsertNewBerichtMapInDb(List<BerichtMap> collection, List<BerichtMap> serviceData, List<int> insertIds)
        {
            foreach (var id in insertIds)
            {
                // Get corresponding item from service data collection and update records in database
                var item = serviceData.First(item2 => item2.Id == id);

                // New folders keep the IsNieuw and IsGewijzigd values the mapper gave them; only
                // the sync time is set.
                item.LastSynchronized = DateTime.Now;

                this.dataCache.Data.BerichtMappen.Add(item);
            }
        }

        private void UpdateDeletedBerichtMappenInDb(List<BerichtMap> deletedItems)
        {
            foreach (var item in deletedItems)
            {
                // Removes by reference from the live cached list, using the instances found there
                // during the split.
                this.dataCache.Data.BerichtMappen.Remove(item);
            }
        }

        /// <summary>
        /// Update changed berichtenmappen (op basis is dit lastSynchronized datum anders)
        /// </summary>
        /// <param name="collection"></param>
        /// <param name="newData"></param>
        /// <param name="changeIds"></param>
        private void UpdateChangedBerichtMappenInDb(List<BerichtMap> collection, List<BerichtMap> newData, List<int> changeIds)
        {
            // One comparer and one timestamp serve the whole loop, so every changed folder in a
            // merge gets the same LastSynchronized.
            var Comparer        = new BerichtMapComparer();
            var lastSynchronized = DateTime.UtcNow;

            foreach (var id in changeIds)
            {
                // Get corresponding item from collection and update records in database
                var oldItem = collection.First(item => item.Id == id);

                // Get corresponding item from new service data collection and update records in database
                var newItem = newData.First(item => item.Id == id);

                // laaste sync invullen.
                newItem.LastSynchronized = lastSynchronized;

                // When the comparer reports a difference the folder is marked changed and not new
                // or deleted; otherwise the cached flags are carried over so earlier markings
                // survive a refresh.
                if (!Comparer.Equals(oldItem, newItem))
                {
                    newItem.IsGewijzigd = true;
                    newItem.IsNieuw     = false;
                    newItem.IsVerwijderd = false;
                }
                else
                {
                    newItem.IsGewijzigd  = oldItem.IsGewijzigd;
                    newItem.IsNieuw      = oldItem.IsNieuw;
                    newItem.IsVerwijderd = oldItem.IsVerwijderd;
                }
                this.dataCache.Data.InsertOrReplaceBerichtMap(newItem);
            }
        }

        # endregion
    }
}
