/*
 * Keeps a local cache of Afspraak items, maatregel items (keyed by TerugkommmaatregelId) and
 * examens in step with a remote API, and answers reads from that cache. Data fetched through
 * requestProvider is mapped to models and merged into dataCache.Data: each merge compares what is
 * already cached for the period with what the server returned, then deletes, updates and inserts
 * by id. A full Synchronize merges maatregelen first, then Afspraken, then examens, and finally
 * sends one MESSAGE_CACHE_UPDATED per calendar day. Put, post and delete calls go to the server
 * first, then update the cache, then notify listeners through messengerService. Single-item reads
 * clear the IsNieuw/IsGewijzigd flags on the cached item, write it back and hand out a clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Magister.Api.Comparer;
using Magister.Api.Enum;
using Magister.Api.EventArgs;
using DravaRel.Utils;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Helper;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Response;
using Newtonsoft.Json;

namespace Magister.Api.Providers
{
    /// <summary>
    /// Holds no cache of its own; all shared state lives in dataCache.Data, so every method reads
    /// and writes the same lists.
    /// </summary>
    public class AfsprakenProvider : IAfsprakenProvider
    {
        #region fields

        private readonly IRequestProviderActiveUserAccount requestProvider;
        private readonly IDataCache dataCache;
        private readonly IMessengerService messengerService;
        /// <summary>
        /// Message keys sent through messengerService; listeners subscribe to these strings, so
        /// changing a value breaks them silently.
        /// </summary>
        public static readonly string MESSAGE_STARTED_SYNCHRONIZING = "AfsprakenProvider.StartingSynchronize";
        public static readonly string MESSAGE_FINISHED_SYNCHRONIZING = "AfsprakenProvider.FinishedSynchronize";
        public static readonly string MESSAGE_CACHE_UPDATED = "AfsprakenProvider.CacheUpdated";

        #endregion

        /// <summary>
        /// Each dependency is required, and a null argument throws ArgumentNullException at
        /// construction rather than at first use.
        /// </summary>
        public AfsprakenProvider(IRequestProviderActiveUserAccount requestProvider, IDataCache dataCache, IMessengerService messengerService)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.dataCache = dataCache ?? throw new ArgumentNullException(nameof(dataCache));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
        }


        #region interface voor de client


        /// <summary>
        /// Fetches the period from the server, drops items without a positive AfspraakId, and
        /// merges the rest into the cache for that period. It returns the fetched list itself
        /// rather than clones from the cache, and it touches neither maatregelen nor examens.
        /// </summary>
        public async Task<List<Afspraak>> GetAfsprakenByPeriodExternAsync(Period period, int personId)
        {
            var internalPeriodUTC = new PeriodUTC(period.Begin, period.End);
            var result = await requestProvider.GetAsync<AfsprakenResponse>(EndPoints.GetAfspraken(personId, period.Begin, period.End));
            var opgehaaldeAfspraken = Service.Mapper.AfspraakMapper.ToModel(result.Items) .Where(afspraak => afspraak.AfspraakId > 0).ToList();
            MergeAfsprakenInCache(opgehaaldeAfspraken, internalPeriodUTC);
            return opgehaaldeAfspraken;
        }

        /// <summary>
        /// Empty and unknown sources yield a blank Afspraak. Internal reads only the cache and
        /// returns null when the id is not cached. External fetches the item from the server and
        /// stores it in the cache.
        /// </summary>
        public async Task<Afspraak> GetAfspraakAsync(int id, Source source, int personId)
        {
            switch (source)
            {
                case Source.Empty:
                    return new Afspraak();
                case Source.Internal:
                    return ReturnRequestedAfspraak(id);
                case Source.External:
                    // Reading the local copy first also clears its new/changed flags and may send
                    // ObjectStateChanged; its Studiewijzers are needed below.
                    var afspraakLokaal = ReturnRequestedAfspraak(id);
                    var result = await requestProvider.GetAsync<AfspraakDto>(EndPoints.GetAfspraakAsync(personId, afspraakLokaal?.AfspraakId ?? id));
                    var afspraak = Service.Mapper.AfspraakMapper.ToModel(result);
                    // Studiewijzers exist only locally, so they are copied onto the fetched item
                    // before it replaces the cached one; without a local copy they become null.
                    afspraak.Studiewijzers = afspraakLokaal?.Studiewijzers;
                    MergeAfspraakInCache(afspraak, DateTime.UtcNow);
                    // Returns a fresh clone from the cache rather than the mapped object, so the
                    // caller never holds the cached instance.
                    return ReturnRequestedAfspraak(afspraak.AfspraakId);
                default:
                    return new Afspraak();
            }
        }

        public Afspraak GetMaatregelFromCache(int id)
        {
            return ReturnRequestedMaatregel(id);
        }

        public Afspraak GetAfspraakFromCache(int id)
        {
            return ReturnRequestedAfspraak(id);
        }

        /// <summary>
        /// Maatregelen are stored only in the cache and send no messages. Other types are PUT to
        /// the server, merged into the cache, and announced as cache updates for the affected dates
        /// plus one Update message.
        /// </summary>
        public async Task<Afspraak> UpdateAfspraakAsync(Afspraak afspraak, int personId)
        {
            
            if(afspraak.Type == AfspraakType.Maatregelen)
            {
                //de maatregelen moeten we even lokaal opslaan.
                dataCache.Data.InsertOrReplaceAfspraak(afspraak);
                return afspraak;
            }

            // For Planning and Persoonlijk the InfoType follows the content: whitespace-only or
            // empty Inhoud gives Default, anything else gives HtmlIncluded.
            if(afspraak.Type == AfspraakType.Planning || afspraak.Type == AfspraakType.Persoonlijk)
            {
                afspraak.InfoType = String.IsNullOrWhiteSpace(afspraak.Inhoud) ? InfoType.Default : InfoType.HtmlIncluded;
            }

            // Update afspraak
            var dtoPut = Model.Mapper.AfspraakMapper.ToDto(afspraak);
            var request = EndPoints.PutAfspraakAsync(personId, dtoPut.Id);

            // The response body is not used; the awaited value is projected to true, and a failing
            // request surfaces as an exception from the await.
            var result = await requestProvider.PutAsync<AfspraakDto>(request, dtoPut).Select(_ => true);
            // Throw exception if not saved successful
            if(!result)
                throw new Providers.Base.ProviderException(Providers.Base.ProviderResources.ERROR_AFSPRAAK_UPDATEN);

            // Read before the merge and cloned, so it keeps the previous Begin after the cache
            // entry is replaced; the Afspraak is expected to be in the cache already.
            var afspraakOud = ReturnRequestedAfspraak(afspraak.AfspraakId);

            // Update cache
            this.MergeAfspraakInCache(afspraak, DateTime.UtcNow);

            //hier halen we de afspraak uit de lokale cache op om de door Magister aangepaste bijlages en studiewijzers te krijgen
            var afspraakNieuw = ReturnRequestedAfspraak(afspraak.AfspraakId);

            // Compared in UTC so the same instant held in different DateTimeKinds counts as equal.
            // Example: moving an item from Monday 09:00 to Tuesday 09:00 sends CACHE_UPDATED for
            // Monday and for Tuesday, then one Update message.
            if(afspraakOud.Begin.ToUniversalTime() != afspraakNieuw.Begin.ToUniversalTime())
            {
                // Send message the cache is updated for the old date (resetting the appointment from old cache date)
                messengerService.Send(this, AfsprakenProvider.MESSAGE_CACHE_UPDATED, afspraakOud.Begin);
            }
            // Send message the cache is updated for the new date
            messengerService.Send(this, AfsprakenProvider.MESSAGE_CACHE_UPDATED, afspraakNieuw.Begin);

            // Send message the old appointment is updated with the new one
            messengerService.Send(this, MessageType.Update.ToString(), afspraakNieuw);
            return afspraakNieuw;
        }

        public async Task<Afspraak> PostAfspraakAsync(Afspraak afspraak, int personId)
        {
            // HtmlIncluded is set only for Persoonlijk or Planning items that have content; every
            // other case gets Default.
            afspraak.InfoType = ((afspraak.Type == AfspraakType.Persoonlijk || afspraak.Type == AfspraakType.Planning) && afspraak.HasInhoud) ? InfoType.HtmlIncluded : InfoType.Default;
            
            // Post new afspraak
            var dtoPut = Model.Mapper.AfspraakMapper.ToDto(afspraak);
            var request = EndPoints.PostAfspraakAsync(personId);
            // The new server id is parsed from the response's Location header, and 0 is treated as
            // a failed save.
            var responseId = await requestProvider.PostAsync<HttpResponseMessage>(request, dtoPut)
                .Select(response => response.GetIdFromLocationHeader());

            // Throw exception if not saved successful
            if(responseId == 0)
                throw new Providers.Base.ProviderException(Providers.Base.ProviderResources.ERROR_AFSPRAAK_MAKEN);

            // Update id to match saved value
            afspraak.AfspraakId = responseId;
            // The item now has a server id and is stored as not new; reading it back through
            // ReturnRequestedAfspraak also clears any remaining flags.
            afspraak.IsNieuw = false;            

            // Update cache
            this.MergeAfspraakInCache(afspraak, DateTime.UtcNow);
            var afspraakOpgeslagen = ReturnRequestedAfspraak(afspraak.AfspraakId);

            // Send message the cache is updated
            messengerService.Send(this, MESSAGE_CACHE_UPDATED, afspraak.Begin);
            // Send message the new appointment is added
            messengerService.Send(this, MessageType.Add.ToString(), afspraakOpgeslagen);
            return afspraakOpgeslagen;
        }

        /// <summary>
        /// The DELETE is awaited before the cache is touched, so a failing request throws and
        /// leaves the cached item in place. Once the request completes, every cached entry with
        /// that AfspraakId is removed and true is returned.
        /// </summary>
        public async Task<bool> DeleteAfspraakAsync(Afspraak afspraak, int personId)
        {

            // Delete afspraak
            var dtoDelete = Model.Mapper.AfspraakMapper.ToDto(afspraak);
            var request = EndPoints.DeleteAfspraakAsync(personId, dtoDelete.Id);
            await requestProvider.DeleteAsync<HttpResponseMessage>(request);

            // Update cache
            dataCache.Data.Afspraken.RemoveAll(item => item.AfspraakId == afspraak.AfspraakId);
            
            // Send message the cache is updated
            messengerService.Send(this, MESSAGE_CACHE_UPDATED, afspraak.Begin);

            // Send message the old appointment is removed
            messengerService.Send(this, MessageType.Remove.ToString(), afspraak);
            return true;
        }

        /// <summary>
        /// Reads from the server only and leaves the cache untouched. It returns the first fetched
        /// item that has Keuzewerktijd and overlaps the period, or null when there is none.
        /// </summary>
        public async Task<Afspraak> GetPlaceHolderAfspraakKWTByPeriodExternalAsync(Period period, int personId)
        {
            var result = await requestProvider.GetAsync<AfsprakenResponse>(EndPoints.GetAfspraken(personId, period.Begin, period.End));
            // The overlap test is inclusive: an item that ends exactly at period.Begin still
            // matches.
            return Service.Mapper.AfspraakMapper.ToModel(result.Items).Where(a => a.HasKeuzewerktijd && a.Begin <= period.End && a.Einde >= period.Begin).ToList().FirstOrDefault();
        }

        /// <summary>
        /// Removes the old item from the cache, fetches the new one by id, and stores it with all
        /// state flags cleared. A Replace message then carries both the old item (null if it was
        /// not cached) and the new one.
        /// </summary>
        public async Task<bool> ReplaceAfspraakKWTAsync(int oldAfspraakId, int newAfspraakId, int personId)
        {
            //oude appointment lokaal verwijderen
            var oldAppointment = dataCache.Data.Afspraken.Find((a) => a.AfspraakId == oldAfspraakId);
            if(oldAppointment != null)
            {
                dataCache.Data.Afspraken.Remove(oldAppointment);
            }

            // nieuwe afspraak opvragen
            var result = await requestProvider.GetAsync<AfspraakDto>(EndPoints.GetAfspraakAsync(personId, newAfspraakId));
            var afspraak = Service.Mapper.AfspraakMapper.ToModel(result);
            afspraak.IsNieuw = false;
            afspraak.IsGewijzigd = false;
            afspraak.IsVerwijderd = false;
            afspraak.LastSynchronized = DateTime.UtcNow;
            MergeAfspraakInCache(afspraak, DateTime.UtcNow);

            // Listeners receive the removed cached instance and the new item together, so they can
            // swap one for the other in place.
            messengerService.Send(this, MessageType.Replace.ToString(), new MessageEventArgs<Afspraak>(oldAppointment, afspraak));


            // Send message the cache is updated
            messengerService.Send(this, MESSAGE_CACHE_UPDATED, afspraak.Begin);
            return true;
        }

        #endregion

        #region interface voor Agenda

        /// <summary>
        /// Returns the cached Afspraken and maatregelen that overlap the period inclusively, plus
        /// the overlapping examens. The items are not cloned here, and a null Data yields an empty
        /// list.
        /// </summary>
        public List<Afspraak> GetAfsprakenEnMaatregelenEnExamensFromCache(PeriodUTC periodUTC)
        {
            List<Afspraak> result = new List<Afspraak>();
            // An item must have a positive AfspraakId or a positive TerugkommmaatregelId to be
            // returned; items with neither are skipped.
            var tempAppointments = this.dataCache.Data?.Afspraken.FindAll(afspraak => afspraak.Begin <= periodUTC.End && afspraak.Einde >= periodUTC.Begin && (afspraak.AfspraakId > 0 || afspraak.TerugkommmaatregelId > 0));
            if(tempAppointments != null)
            {
                result.AddRange(tempAppointments);
            }
            var examenList = ReturnRequestedExamens(periodUTC);
            if(examenList != null)
            {
                result.AddRange(examenList);
            }
            return result;
        }

        #endregion

        #region interface voor Personeels App
        /// <summary>
        /// Reads only the cache for the period; nothing is fetched from the server.
        /// </summary>
        public List<Afspraak> GetCached(Guid userAccountId, Period period)
        {
            var internalPeriodUTC = new PeriodUTC(period.Begin, period.End);
            var result = GetAfsprakenEnMaatregelenEnExamensFromCache(internalPeriodUTC);
            return result;
        }

        /// <summary>
        /// STARTED is sent synchronously, before Get reaches its first await, so listeners see it
        /// before any network traffic.
        /// </summary>
        public Task<List<Afspraak>> Synchronize(int persoonId, Guid userAccountId, Period period)
        {
            messengerService.Send(this, MESSAGE_STARTED_SYNCHRONIZING);

            return Get(persoonId, userAccountId,period);
        }

        /// <summary>
        /// The finally block makes sure FINISHED is sent even when the sync throws; the exception
        /// still propagates. The period is recorded as synchronized only when the update succeeds.
        /// </summary>
        private async Task<List<Afspraak>> Get(int persoonId, Guid userAccountId, Period period)
        {
            try
            {
                await UpdateCacheWithRemoteData(period, persoonId);
                Storage.Instance.AfsprakenRefreshCache.UpdateLastSynchronizedForPeriod(period);
            }
            finally
            {
                messengerService.Send(this, MESSAGE_FINISHED_SYNCHRONIZING);
            }
            var internalPeriodUTC = new PeriodUTC(period.Begin, period.End);
            // Returns what the cache now holds for the period, including maatregelen and examens,
            // not just the fetched Afspraken.
            return GetAfsprakenEnMaatregelenEnExamensFromCache(internalPeriodUTC);
        }
        #endregion

        #region services

        /// <summary>
        /// The order matters: maatregelen are merged before the regular Afspraken, which depend on
        /// them, and examens come last.
        /// </summary>
        private async Task UpdateCacheWithRemoteData(Period period, int personId)
        {
            var internalPeriodUTC = new PeriodUTC(period.Begin, period.End);
            //eerst zorgen dat maatregelen up to date zijn. Deze hebben geen 'begin en einde', maar wel een datum

            //sync terugkomvandaag dates met cache
            var result = await requestProvider.GetAsync<TerugkommaatregelResponse>(EndPoints.GetTerugkommaatregelen(personId,internalPeriodUTC.BeginISO8601DateOnly,internalPeriodUTC.EndISO8601DateOnly))
                .Select(response => response.Items).IgnoreRequestExceptions();

            // When the maatregel request yields no result, that merge is skipped and the Afspraken
            // are still synchronized.
            if(result != null)
            {
                MergeMaatregelenInCache(Service.Mapper.AfspraakMapper.ToModel(result), internalPeriodUTC);
            }
            // dan pas 'gewone' planning synchen, deze zijn namelijk afhankelijk van maatregelen
            var opgehaaldeAfspraken =await requestProvider.GetAsync<AfsprakenResponse>(EndPoints.GetAfspraken(personId, period.Begin, period.End)).Select(dto => Service.Mapper.AfspraakMapper.ToModel(dto.Items));
            // Only items with a positive AfspraakId go into the Afspraken merge.
            var geldigeAfspraken = opgehaaldeAfspraken.Where(afspraak => afspraak.AfspraakId > 0).ToList();
            this.MergeAfsprakenInCache(geldigeAfspraken, internalPeriodUTC);

            //en toetsen/examens
            var examens = opgehaaldeAfspraken.Where(a => a.IsExamenRoosterBinnenPeriode(internalPeriodUTC)).ToList();
            this.MergeExamensInCache(examens, internalPeriodUTC);

            // send message dat items voor bepaalde datums bijgewerkt zijn
            for(DateTime dateTime = period.Begin.Date; dateTime <= period.End.Date; dateTime = dateTime.AddDays(1))
                messengerService.Send(this, MESSAGE_CACHE_UPDATED, dateTime);
        }

        #endregion

        #region private methods
        /// <summary>
        /// Finds the first cached item with this AfspraakId, or returns null. Any new/changed flags
        /// are cleared and written back to the cache before cloning, so both the returned copy and
        /// the ObjectStateChanged message carry the cleared flags.
        /// </summary>
        private Afspraak ReturnRequestedAfspraak(int afspraakId)
        {
            Afspraak afspraak = dataCache.Data.Afspraken.Find(a => a.AfspraakId == afspraakId);
            if(afspraak == null) return null;

            bool statusUpdated = SetObjectState(afspraak, () => dataCache.Data.InsertOrReplaceAfspraak(afspraak));
            // Callers get a copy; changes they make do not reach the cache until they go through
            // an update method.
            Afspraak afspraakClone = afspraak.Clone();
            if(statusUpdated)
            {
                messengerService.Send(this, MessageType.ObjectStateChanged.ToString(), afspraakClone);
            }
            return afspraakClone;
        }

        /// <summary>
        /// Same as ReturnRequestedAfspraak, but it matches on TerugkommmaatregelId and returns the
        /// first hit.
        /// </summary>
        private Afspraak ReturnRequestedMaatregel(int maatregelId)
        {
            Afspraak afspraak = dataCache.Data.Afspraken.Find(item => item.TerugkommmaatregelId == maatregelId);
            if(afspraak == null) return null;

            bool statusUpdated = SetObjectState(afspraak, () => dataCache.Data.InsertOrReplaceAfspraak(afspraak));
            Afspraak maatregelClone = afspraak.Clone();
            if(statusUpdated)
            {
                messengerService.Send(this, MessageType.ObjectStateChanged.ToString(), maatregelClone);
            }
            return maatregelClone;
        }

        /// <summary>
        /// Computes three id sets from the period's cached items with a positive AfspraakId. Cached
        /// non-maatregel items missing from the server are deleted, items present on both sides are
        /// changed, and server items not yet cached are inserted. Example: cache {1,2,3} and server
        /// {2,3,4} give delete {1}, change {2,3}, insert {4}.
        /// </summary>
        private void MergeAfsprakenInCache(List<Afspraak> serviceData, PeriodUTC periodUTC)
        {
            DateTime updateDate = DateTime.UtcNow;

            List<int> deleteIds = new List<int>();
            List<int> insertIds = new List<int>();
            List<int> changeIds = new List<int>();

            // Ophalen ids met AfspraakId
            List<Afspraak> afspraakCollection = GetAfsprakenEnMaatregelenEnExamensFromCache(periodUTC)
              .Where(a => a.AfspraakId > 0)
              .ToList();
            IEnumerable<int> collectionIds = afspraakCollection
                .Where(item => item.AfspraakId > 0)
                .Select(item => item.AfspraakId);
            IEnumerable<int> serviceDataIds = serviceData
                .Where(item => item.AfspraakId > 0)
                .Select(item => item.AfspraakId);

            // Vergelijk ids van data, bepaal welke weg moet, gewijzigd moet willen
            if(afspraakCollection.Any())
            {
                // Delete if not on backend
                deleteIds = afspraakCollection.Where(afspr=>afspr.Type != AfspraakType.Maatregelen).Where(item => !serviceDataIds.Contains(item.AfspraakId)).Select(item => item.AfspraakId).ToList();
                // Update if on both
                changeIds = afspraakCollection.Where(item => serviceDataIds.Contains(item.AfspraakId)).Select(i => i.AfspraakId).ToList();
                // Insert if on backend
                insertIds = serviceData.Where(item => !collectionIds.Contains(item.AfspraakId)).Select(i => i.AfspraakId).ToList();
            }
            else
            {
                // With nothing cached for the period, every server item is inserted and nothing is
                // deleted or compared.
                insertIds = serviceData.Select(item => item.AfspraakId).ToList();
            }
            // A failure in any step is reported as a warning and rethrown as a ProviderException;
            // steps that already ran are not undone here.
            try
            {

                // Verwijderen van item
                UpdateDeletedAfsprakenInCache(deleteIds, updateDate);

                // Bijwerken van item
                UpdateChangedAfsprakenInDb(afspraakCollection, serviceData, changeIds, updateDate);

                // Toevoegen van nieuw item
                InsertNewAfspraakInDb(afspraakCollection, serviceData, insertIds, updateDate);
            }
            catch(Exception exc)
            {
                Helper.Helpers.ReportWarning(exc, "Afspraken", "MergeAfsprakenInDb: Exception in transactie, rollback moet hebben plaats gevonden.");
                throw new Providers.Base.ProviderException(Providers.Base.ProviderResources.ERROR_AFSPRAKEN_OPHALEN, exc, Providers.Base.ProviderExceptionSeverity.Error);
            }
        }

        /// <summary>
        /// A server item is marked IsNieuw only when the cache already held a single-day,
        /// non-maatregel item on the same local date. On a first sync of an empty day nothing is
        /// flagged as new; an item added to a day already shown is flagged as new.
        /// </summary>
        private void InsertNewAfspraakInDb(List<Afspraak> collection, List<Afspraak> serviceData, List<int> insertIds, DateTime syncDate)
        {
            // Ophalen aanwezige datums (van-tot niet meegenomen) waar afspraken van zijn
            var existingDatesLocal = collection.Where(a => a.Begin.Date == a.Einde.Date && a.TerugkommmaatregelId == 0)
                                          .Select(a => a.Begin.ToLocalTime().Date)
                                          .Distinct().ToList();

            foreach(var afspraakId in insertIds)
            {
                // insertIds is built from serviceData, so First always finds a match.
                Afspraak newItem = serviceData.First(item => item.AfspraakId == afspraakId);

                newItem.IsNieuw = existingDatesLocal.Any(a => a == newItem.Begin.ToLocalTime().Date);
                newItem.IsGewijzigd = false;
                newItem.IsVerwijderd = false;
                newItem.LastSynchronized = syncDate;

                dataCache.Data.InsertOrReplaceAfspraak(newItem);

            }
        }
        /// <summary>
        /// Removes the first cached item with each id.
        /// </summary>
        private void UpdateDeletedAfsprakenInCache(List<int> deleteIds, DateTime syncDate)
        {
            foreach(var id in deleteIds)
            {
                Afspraak item = dataCache.Data.Afspraken.Find(a => a.AfspraakId == id);
                dataCache.Data.Afspraken.Remove(item);
            }
        }

        /// <summary>
        /// The server copy replaces the cached one. When the comparer sees a difference, the item
        /// is marked changed and not new; otherwise it keeps the cached flags, so an item still
        /// unseen by the user stays new.
        /// </summary>
        private void UpdateChangedAfsprakenInDb(List<Afspraak> collection, List<Afspraak> newData, List<int> changeIds, DateTime syncDate)
        {
            var itemcomparer = new AfspraakComparer();
            foreach(var afspraakId in changeIds)
            {
                Afspraak oldItem = collection.First(item => item.AfspraakId == afspraakId);
                Afspraak changedItem = newData.First(item => item.AfspraakId == afspraakId);
                changedItem.LastSynchronized = syncDate;
                // The timestamp is also set on the cached instance, which is the object the period
                // lookup returned.
                oldItem.LastSynchronized = syncDate;


                // Bijwerken indien veel gewijzigds is
                if(!itemcomparer.Equals(oldItem, changedItem))
                {
                    // Mark as changed
                    changedItem.IsGewijzigd = true;
                    changedItem.IsNieuw = false;
                    changedItem.IsVerwijderd = false;
                }
                else
                {
                    changedItem.IsGewijzigd = oldItem.IsGewijzigd;
                    changedItem.IsNieuw = oldItem.IsNieuw;
                    changedItem.IsVerwijderd = false;

                }

                // Server data does not carry these locally held lists, so non-empty cached
                // Studiewijzers and Bijlagen are kept; empty or null ones let the server values
                // through.
                if(oldItem.Studiewijzers?.Any() == true)
                {
                    changedItem.Studiewijzers = oldItem.Studiewijzers;
                }
                if(oldItem.Bijlagen?.Any() == true)
                {
                    changedItem.Bijlagen = oldItem.Bijlagen;
                }
                // The task timestamps always come from the cached copy, whatever the server sent.
                changedItem.TaakAangemaaktOp = oldItem.TaakAangemaaktOp;
                changedItem.TaakGewijzigdOp = oldItem.TaakGewijzigdOp;
                // Only the local variable is reassigned; the server object is what gets stored by
                // InsertOrReplaceAfspraak.
                oldItem = changedItem;

                dataCache.Data.InsertOrReplaceAfspraak(oldItem);


            }
        }

        /// <summary>
        /// Stamps the sync time and inserts or replaces the item.
        /// </summary>
        private void MergeAfspraakInCache(Afspraak afspraak, DateTime syncDate)
        {
            afspraak.LastSynchronized = syncDate;

            // Update afspraak in database
            this.dataCache.Data.InsertOrReplaceAfspraak(afspraak);
        }

        /// <summary>
        /// Same three-way merge as MergeAfsprakenInCache, keyed by TerugkommmaatregelId. Deletion
        /// is limited to cached items of type Maatregelen that are missing from the server.
        /// </summary>
        private void MergeMaatregelenInCache(List<Afspraak> serviceData, PeriodUTC periodUTC)
        {
            DateTime updateDate = DateTime.UtcNow;

            List<int> afspraakkeysToDelete = new List<int>();
            List<int> bestaandeAfspraakkeysToInsert = new List<int>();
            List<int> stporeedTerkommAfspraakTolist = new List<int>();

            // Ophalen ids met TerugkommMaatregelId
            var currentDataLocal = GetAfsprakenEnMaatregelenEnExamensFromCache(periodUTC);

            // Only positive keys count as cached; this set decides both the empty-cache branch and
            // which server items are inserted.
            List<int> currentDataAfspraakKeys = currentDataLocal.Where(item => item.TerugkommmaatregelId > 0).Select(item => item.TerugkommmaatregelId).ToList();
            IEnumerable<int> terugkommaatregelenKeys = serviceData.Select(item => item.TerugkommmaatregelId);

            // Vergelijk ids van data, bepaal welke weg moet, gewijzigd moet willen
            if(currentDataAfspraakKeys.Any())
            {
                // Delete if not on backend
                afspraakkeysToDelete = currentDataLocal.Where(item => !terugkommaatregelenKeys.Contains(item.TerugkommmaatregelId)).Where(afspr => afspr.Type == AfspraakType.Maatregelen).Select(item => item.TerugkommmaatregelId).ToList();

                // Update if on both
                bestaandeAfspraakkeysToInsert = currentDataLocal.Where(item => terugkommaatregelenKeys.Contains(item.TerugkommmaatregelId)).Select(i => i.TerugkommmaatregelId).ToList();

                // Insert if on backend
                stporeedTerkommAfspraakTolist = serviceData.Where(item => !currentDataAfspraakKeys.Contains(item.TerugkommmaatregelId)).Select(i => i.TerugkommmaatregelId).ToList();
            }
            else
            {
                // With no cached maatregelen in the period, every server item is inserted.
                stporeedTerkommAfspraakTolist = terugkommaatregelenKeys.ToList<int>();
            }
            try
            {

                // Verwijderen van item
                UpdateDeletedMaatregelenInDb(afspraakkeysToDelete, updateDate);

                // Bijwerken van item
                UpdateChangedMaatregelenInDb(currentDataLocal, serviceData, bestaandeAfspraakkeysToInsert, updateDate);

                // Toevoegen van nieuw item
                InsertNewMaatregelInCache(currentDataLocal, serviceData, stporeedTerkommAfspraakTolist, updateDate);
            }
            catch(Exception exc)
            {
                Helper.Helpers.ReportWarning(exc, "Afspraken", "MergeMaatregelenInDb: Exception in transactie, rollback moet hebben plaats gevonden.");
                throw new Providers.Base.ProviderException(Providers.Base.ProviderResources.ERROR_AFSPRAKEN_OPHALEN, exc, Providers.Base.ProviderExceptionSeverity.Error);
            }
        }

        /// <summary>
        /// IsNieuw is the same for the whole batch: true when the cache held anything at all for
        /// the period, false on a first sync. Items are appended with Add rather than
        /// InsertOrReplace.
        /// </summary>
        private void InsertNewMaatregelInCache(List<Afspraak> collection, List<Afspraak> serviceData, List<int> insertIds, DateTime syncDate)
        {
            var isNieuw = collection.Any();
            foreach(var terugkommmaatregelId in insertIds)
            {
                var newItem = serviceData.First(item => item.TerugkommmaatregelId == terugkommmaatregelId);
                newItem.IsNieuw = isNieuw;
                newItem.IsGewijzigd = false;
                newItem.IsVerwijderd = false;
                newItem.LastSynchronized = syncDate;

                // Update database
                dataCache.Data.Afspraken.Add(newItem);
            }
        }

        /// <summary>
        /// Removes the first cached item per key; keys not present are skipped.
        /// </summary>
        private void UpdateDeletedMaatregelenInDb(List<int> deleteIds, DateTime syncDate)
        {
            foreach(var id in deleteIds)
            {
                var item = dataCache.Data.Afspraken.Find(m => m.TerugkommmaatregelId == id);
                if(item != null)
                {
                    dataCache.Data.Afspraken.Remove(item);
                }
            }
        }

        /// <summary>
        /// The server copy replaces the cached one; it keeps the cached IsNieuw and is marked
        /// changed only when the comparer reports a difference. Unlike Afspraken, no local lists
        /// are carried over.
        /// </summary>
        private void UpdateChangedMaatregelenInDb(List<Afspraak> collection, List<Afspraak> newData, List<int> changeIds, DateTime syncDate)
        {
            // Maak comparer aan
            var itemcomparer = new AfspraakComparer();

            foreach(var terugkommmaatregelId in changeIds)
            {
                var oldItem = collection.First(item => item.TerugkommmaatregelId == terugkommmaatregelId);
                var changedItem = newData.First(item => item.TerugkommmaatregelId == terugkommmaatregelId);
                changedItem.LastSynchronized = syncDate;
                changedItem.IsNieuw = oldItem.IsNieuw;
                changedItem.IsVerwijderd = false;
                changedItem.IsGewijzigd = !itemcomparer.Equals(changedItem, oldItem);

                // Update database
                dataCache.Data.InsertOrReplaceAfspraak(changedItem);
            }
        }

        /// <summary>
        /// Inclusive overlap test on the cached examens; a null Data yields null, which callers
        /// check.
        /// </summary>
        private List<Afspraak> ReturnRequestedExamens(PeriodUTC periodUTC)
        {
            return dataCache.Data?.Examens.FindAll(afspraak => afspraak.Begin <= periodUTC.End && afspraak.Einde >= periodUTC.Begin);
        }

        /// <summary>
        /// Replaces the period's examens wholesale: every cached examen overlapping the period is
        /// removed, then each fetched one is inserted with cleared flags and Inhoud set to a single
        /// space.
        /// </summary>
        private void MergeExamensInCache(List<Afspraak> serviceData, PeriodUTC periodUTC)
        {
            DateTime updateDate = DateTime.UtcNow;
            foreach(Afspraak exam in ReturnRequestedExamens(periodUTC))
            {
                dataCache.Data.Examens.Remove(exam);
            }

            foreach(Afspraak item in serviceData)
            {
                item.LastSynchronized = updateDate;
                item.IsNieuw = false;
                item.IsVerwijderd = false;
                item.IsGewijzigd = false;
                item.Inhoud = " ";
                dataCache.Data.InsertExamen(item);
            }
        }

        /// <summary>
        /// Returns true when the item was new or changed. Both flags are then cleared, and the
        /// write-back action runs only in that case, so an unchanged item causes no cache write. A
        /// null item returns false.
        /// </summary>
        private bool SetObjectState(Afspraak item, Action cacheSchrijfActie)
        {
            bool statusChanged = false;
            if(item != null)
            {
                // New items are not new anymore after synchronized
                statusChanged = item.IsNieuw || item.IsGewijzigd;
                item.IsNieuw = false;
                item.IsGewijzigd = false;
                if(statusChanged)
                {
                    cacheSchrijfActie();
                }
            }
            return statusChanged;
        }

        /// <summary>
        /// Deep copy through a Newtonsoft JSON round trip; only members that serialize survive, and
        /// a null source yields default(U).
        /// </summary>
        private U Clone<U>(U source)
        {
            return JsonConvert.DeserializeObject<U>(JsonConvert.SerializeObject(source));
        }

        #endregion
    }
}
