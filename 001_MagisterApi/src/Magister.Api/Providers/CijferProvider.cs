/*
 * Loads a student's grades from the remote service, merges them into the cached grade list and
 * serves grades, grade periods and related columns from that cache. External requests first
 * resolve the active enrolment id, which is kept in a field and reused by every later call on the
 * same instance. The fetched grades are filtered, given the course description from the
 * enrolment's course list, and then reconciled with the cache: deleted when absent from the
 * service, updated when present in both, inserted when new. The IsNieuw and IsGewijzigd flags
 * carry the unread state, which the read methods clear through SetObjectState and write back to
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api.Comparer;
using Magister.Api.Enum;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Interface.Implementation;
using Magister.Api.Model;
using Magister.Api.Model.Base;
using Magister.Api.Providers.Base;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using Magister.Api.Service.Response;

namespace Magister.Api.Providers
{
    public class CijferProvider
    {
        private readonly IDataCache dataCache;
        private readonly RequestProviderActiveUserAccount requestProvider;
        private readonly IMessengerService messengerService;
        /// <summary>
        /// Id of the active enrolment; zero means it has not been fetched yet, and once set it is
        /// reused for every later request on this instance.
        /// </summary>
        private int laatsteAanmeldingId;

        public CijferProvider(IDataCache dataCache, RequestProviderActiveUserAccount requestProvider, IMessengerService messengerService)
        {
            this.dataCache = dataCache ?? throw new ArgumentNullException(nameof(dataCache));
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
        }

        /// <summary>
        /// Haalt alle cijfers asynchroon op.
        /// </summary>
        public async Task<List<Cijfer>> GetCijfersAsync(int persoonId, Source source)
        {
            List<Cijfer> data;

            switch (source)
            {
                // Internal returns whatever the cache holds without a network call; External
                // refreshes the cache first and then returns the same cached list.
                case Source.Internal:
                    return ReturnRequestedCijfers();

                case Source.External:
                    {
                        data = await CombineerCijfersMetAanmeldingEnVakkenAsync(persoonId).ConfigureAwait(false);
                        // The merge keeps per-grade state (read flags, extra info, related
                        // columns) that a plain replacement of the cached list would lose.
                        MergeCijfersInCache(data);
                        return ReturnRequestedCijfers();
                    }

                default:
                    // Any other source value yields an empty list rather than null.
                    return new List<Cijfer>();
            }
        }

        /// <summary>
        /// Returns the last visited cijfer periode.
        /// </summary>
        public int? GetLastVisitedCijferPeriode()
        {
            // GetValueOrDefault turns an unset value into 0, so callers receive 0 instead of null.
            return dataCache.Data.LastVisitedCijferPeriode.GetValueOrDefault();
        }

        /// <summary>
        /// Stores the last visited cijfer periode in cache.
        /// </summary>
        public void SetLastVisitedCijferPeriode(int lastVisitedCijferPeriode)
        {
            dataCache.Data.LastVisitedCijferPeriode = lastVisitedCijferPeriode;
        }


        /// <summary>
        /// Returns a list with the latest Cijfers with the highest Weging of the Vak per Periode
        /// </summary>
        public async Task<List<Cijfer>> GetLaaststeEnGemiddeldePerPeriodeAsync(int persoonId, Source source)
        {
            // The filtering is done by CijferFilter on the full grade list, after the External
            // refresh when that source is requested.
            return CijferFilter.FilterLaatsteEnGemiddeldePerPeriode(await GetCijfersAsync(persoonId, source).ConfigureAwait(false));
        }

        /// <summary>
        /// Haalt het gespecificeerde cijfer op uit de cache.
        /// </summary>
        public async Task<Cijfer> GetCijferDetailAsync(int id)
        {
            // Runs synchronously; reading a grade here also marks it as read in the cache.
            return ReturnRequestedCijfer(id);
        }

        /// <summary>
        /// Haalt een cijfer object op uit de cache met het opgegeven id.
        /// </summary>
        public Cijfer GetCijferFromCache(int id)
        {
            return ReturnRequestedCijfer(id);
        }

        public async Task<List<Cijfer>> GetCijfersByVakEnPeriode(int personId, int vakId, string periodeNaam)
        {
            // The returned list is the result of Clone, and GetCijferExtraInfo below writes each
            // enriched item back through InsertOrReplaceCijfer.
            var cijfers = GetCijfersByVakEnPeriodeFromCache(vakId, periodeNaam);
            await GetCijferExtraInfo(personId, cijfers).ConfigureAwait(false);
            return cijfers;
        }

        public List<Cijfer> GetCijfersByVakEnPeriodeFromCache(int vakId, string periodeNaam)
        {
            return dataCache.Data.Cijfers.Where(c => c.CijferPeriode.Naam == periodeNaam && c.Vak.Id == vakId).ToList().Clone();
        }

        public async Task GetCijferExtraInfo(int personId, List<Cijfer> cijfers)
        {
            // Resolves the enrolment id once so the loop below does not repeat that request per
            // grade.
            if (laatsteAanmeldingId == 0)
            {
                laatsteAanmeldingId = await GetLaatsteAanmeldingId(personId).ConfigureAwait(false);
            }

            // Each grade costs one request for its column details, made one after another in list
            // order.
            foreach (var cijfer in cijfers)
            {
                var cijferExtraInfo = CijferMapper.ToModel(await requestProvider.GetAsync<CijferExtraInfoDto>(EndPoints.GetCijfersDetail(personId, laatsteAanmeldingId, cijfer.CijferKolom.Id)));
                cijferExtraInfo.LastSynchronized = DateTime.Now;
                cijfer.CijferExtraInfo = cijferExtraInfo;
                dataCache.Data.InsertOrReplaceCijfer(cijfer);
            }
        }

        public async Task<List<CijferGerelateerdeKolom>> GetCijfersGerelateerdeKolommenAsync(int personId, int cijferKolomId, Source source)
        {
            List<CijferGerelateerdeKolom> gerelateerdeKolomModel;

            switch (source)
            {
                case Source.Internal:
                    {
                        // Internal reads the related columns from the cached grade with that
                        // column id, falling back to an empty list when no such grade exists.
                        gerelateerdeKolomModel = GetCijferByKolomId(cijferKolomId)?.CijferGerelateerdeKolommen ?? new List<CijferGerelateerdeKolom>();
                        break;
                    }
                case Source.External:
                    {
                        var gerelateerdeKolomDto = await requestProvider.GetAsync<CijferGerelateerdeKolomResponse>(EndPoints.GetCijfersGerelateerdeKolommen(personId, cijferKolomId));
                        gerelateerdeKolomModel = CijferMapper.ToModel(gerelateerdeKolomDto.Items);

                        var cijfer = GetCijferByKolomId(cijferKolomId);

                        // When no cached grade has this column id, the fetched columns are still
                        // returned but are neither timestamped nor stored.
                        if (cijfer != null)
                        {
                            foreach (var kolom in gerelateerdeKolomModel)
                            {
                                kolom.LastSynchronized = DateTime.Now;
                            }

                            cijfer.CijferGerelateerdeKolommen = gerelateerdeKolomModel;
                            dataCache.Data.InsertOrReplaceCijfer(cijfer);
                        }

                        break;
                    }
                default:
                    {
                        gerelateerdeKolomModel = new List<CijferGerelateerdeKolom>();
                        break;
                    }
            }

            return gerelateerdeKolomModel;
        }

        /// <summary>
        /// Haalt de actieve cijferperioden op.
        /// </summary>
        public async Task<List<CijferPeriode>> GetActieveCijferPeriodeAsync(int persoonId, Source source)
        {
            switch (source)
            {
                case Source.Internal:
                    return ReturnActieveCijferPeriode();

                case Source.External:
                    {
                        // The enrolment id is needed because the period endpoint is scoped to the
                        // enrolment.
                        var aanmeldingId = await GetLaatsteAanmeldingId(persoonId);
                        var perioden = await requestProvider.GetAsync<CijferPeriodeResponse>(EndPoints.GetCijferPeriodesAsync(persoonId, aanmeldingId)).Select(r => r.Items);
                        // Keeps only periods whose start and end are both set and enclose the
                        // current time, ordered by VolgNummer.
                        var actieveCijferPerioden = GetActieveCijferPeriode(perioden);

                        if (actieveCijferPerioden is null)
                        {
                            return null;
                        }

                        var periode = CijferMapper.ToModel(actieveCijferPerioden);

                        // The mapped active periods are stored so a later Internal call can return
                        // them without a request.
                        dataCache.Data.InsertOrReplaceCijferPeriode(periode);

                        return periode;
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Marks the given grades as read and announces each one, even when its flags were already
        /// clear.
        /// </summary>
        public void SetCijfersOpGelezen(IEnumerable<Cijfer> cijfers, string originId)
        {
            foreach (var cijfer in cijfers)
            {
                // Clears the new and changed flags and writes the grade to the cache only if one
                // of them was set.
                SetObjectState(cijfer, () => dataCache.Data.InsertOrReplaceCijfer(cijfer));
                var clone = cijfer.Clone();
                // Receivers get the result of Clone, not the cached instance.
                messengerService.Send(this, MessageType.ObjectStateChanged.ToString(), clone);
            }
        }

        private async Task<int> GetLaatsteAanmeldingId(int persoonId)
        {
            if (laatsteAanmeldingId == 0)
            {
                var huidigeTijd = DateTime.Now;
                // Requests enrolments from now until the end of the current lesson period; a
                // NullReferenceException inside the pipeline is replaced by an empty list, so it
                // ends in the ProviderException below instead.
                var huidigeAanmeldingen = await requestProvider.GetAsync<AanmeldingResponse>(EndPoints.GetHuidigeAanmeldingen(persoonId, huidigeTijd, DateTimeHelper.GetLesperiodeEinde(huidigeTijd))).Select(response => response.Items).Catch((NullReferenceException ex) => System.Reactive.Linq.Observable.Return(new List<AanmeldingDto>()));
                var actieveAanmelding = huidigeAanmeldingen.ActieveOrDefault(huidigeTijd);

                // No enrolment active at the current time is reported as a warning-level
                // ProviderException, which stops every External path that depends on this id.
                if (actieveAanmelding == default)
                    throw new ProviderException(ProviderResources.ERROR_CIJFERS_OPHALEN, null, ProviderExceptionSeverity.Warning);

                laatsteAanmeldingId = actieveAanmelding.Id;

            }

            return laatsteAanmeldingId;
        }

        private async Task<List<Cijfer>> CombineerCijfersMetAanmeldingEnVakkenAsync(int persoonId)
        {
            var aanmeldingId = await GetLaatsteAanmeldingId(persoonId).ConfigureAwait(false);
            var aanmeldingVakDto = await requestProvider.GetAsync<List<AanmeldingVakDto>>(EndPoints.GetVakken(persoonId, aanmeldingId));
            var cijferDto = await requestProvider.GetAsync<CijferResponse>(EndPoints.GetCijfers(persoonId, aanmeldingId)).Select(response => response.Items);
            // Grades without a period are dropped before mapping, and mapped grades missing Vak,
            // CijferKolom or CijferPeriode are dropped after, so later code can dereference these
            // without null checks.
            var data = CijferMapper.ToModel(cijferDto.Where(item => item.CijferPeriode != null).ToList()).Where(c => c.Vak != null && c.CijferKolom != null && c.CijferPeriode != null).ToList();

            foreach (var cijfer in data)
            {
                if (cijfer.Vak != null)
                {
                    // Course descriptions come from the enrolment's course list, matched on course
                    // id; grades whose course is not in that list keep the mapped description.
                    var vak = aanmeldingVakDto.Find(v => v.Id == cijfer.Vak.Id);
                    if (vak != null)
                    {
                        cijfer.Vak.Omschrijving = vak.Omschrijving;

                        if (vak.HogerNiveau)
                        {
                            // Higher-level courses get a trailing marker, so a description
                            // "Wiskunde" becomes "Wiskunde *".
                            cijfer.Vak.Omschrijving += " *";
                        }
                    }
                }
            }

            return data;
        }

        /// <summary>
        /// Haalt de lijst met cijfers op.
        /// </summary>
        private List<Cijfer> ReturnRequestedCijfers()
        {
            return dataCache.Data.Cijfers;
        }

        /// <summary>
        /// Haalt een gespecificeerd cijfer op uit de cache met behulp van het object id.
        /// </summary>
        private Cijfer ReturnRequestedCijfer(int id)
        {
            var cachedData = dataCache.Data.Cijfers.FirstOrDefault(x => x.Id == id);

            if (cachedData is null)
                return null;

            // Reading a grade counts as viewing it: its new and changed flags are cleared and
            // persisted before the result of Clone is returned.
            var result = SetObjectState(cachedData, () => dataCache.Data.InsertOrReplaceCijfer(cachedData));
            var clone = cachedData.Clone();
            return clone;
        }

        private Cijfer GetCijferByKolomId(int cijferKolomId)
        {
            // Returns the first cached grade with that column id, or null when none matches.
            return dataCache.Data.Cijfers.FirstOrDefault(c => c.CijferKolom.Id == cijferKolomId);
        }

        /// <summary>
        /// Haalt de actieve cijferperioden op uit de cache.
        /// </summary>
        private List<CijferPeriode> ReturnActieveCijferPeriode()
        {
            return dataCache.Data.ActieveCijferPeriode;
        }

        private List<CijferPeriodeDto> GetActieveCijferPeriode(List<CijferPeriodeDto> perioden)
        {
            // DateTime.Now is evaluated separately for each comparison, and periods with a missing
            // start or end are never treated as active.
            return perioden.Where(x => (x.Start != null) && (x.Einde != null) && (x.Start <= DateTime.Now && x.Einde >= DateTime.Now)).OrderBy(x => x.VolgNummer).ToList();
        }

        /// <summary>
        /// Synchroniseert de data uit de cache met die uit de service.
        /// </summary>
        /// <param name="serviceData">
        /// The service data.
        /// </param>
        private void MergeCijfersInCache(List<Cijfer> serviceData)
        {
            // One UTC timestamp is shared by every updated and inserted grade of this merge.
            var syncDate = DateTime.UtcNow;
            var changeIds = new List<int>();
            var insertIds = new List<int>();
            var collection = ReturnRequestedCijfers();
            var collectionIds = collection.Select(item => item.Id).ToList();
            var serviceDataIds = serviceData.Select(item => item.Id).ToList();

            // Example: cached ids 1, 2, 3 and service ids 2, 3, 4 give change ids 2 and 3, insert
            // id 4, and id 1 removed by the RemoveAll below.
            if (collection.Any())
            {
                //Where in Service
                changeIds = collection.Where(item => serviceDataIds.Contains(item.Id)).Select(i => i.Id).ToList();

                //Where not in collection
                insertIds = serviceData.Where(item => !collectionIds.Contains(item.Id)).Select(i => i.Id).ToList();
            }
            else
            {
                // With an empty cache every service grade is inserted and none is compared.
                insertIds = serviceData.Select(item => item.Id).ToList();
            }

            try
            {
                //delete models
                dataCache.Data.Cijfers.RemoveAll(item => !serviceDataIds.Contains(item.Id));

                //changed models
                UpdateChangedItemsInCache(collection, serviceData, changeIds, syncDate);

                //insert models
                InsertNewItemInCache(collection, serviceData, insertIds, syncDate);
            }
            catch (Exception ex)
            {
                Helper.Helpers.ReportWarning(ex, "Cijfers", "MergeCijfersInDb: Exception in transactie, rollback moet hebben plaats gevonden.");

                // The original exception is kept as the inner exception of the warning-level
                // ProviderException.
                throw new ProviderException(ProviderResources.ERROR_CIJFERS_OPHALEN, ex, ProviderExceptionSeverity.Warning);
            }
        }

        private void InsertNewItemInCache(List<Cijfer> collection, List<Cijfer> serviceData, List<int> insertIds, DateTime syncDate)
        {
            // When the cache held grades, inserted ones are flagged new so they show as unread;
            // otherwise they are inserted as not new. The check runs after the deletions in the
            // merge.
            bool isNew = collection.Any();
            foreach (var id in insertIds)
            {
                // First cannot fail here because insertIds was built from serviceData.
                var incomingData = serviceData.First(item => item.Id == id);
                incomingData.IsGewijzigd = false;
                incomingData.IsVerwijderd = false;
                incomingData.LastSynchronized = syncDate;
                incomingData.IsNieuw = isNew;

                dataCache.Data.Cijfers.Add(incomingData);
            }
        }

        private void UpdateDeletedItemsInCache(List<Cijfer> deletedItems, DateTime syncDate)
        {
            foreach (var items in deletedItems)
            {
                dataCache.Data.Cijfers.Remove(items);
            }
        }

        private void UpdateChangedItemsInCache(List<Cijfer> collection, List<Cijfer> newData, List<int> changeIds, DateTime syncDate)
        {
            var comparer = new CijferComparer();

            foreach (var id in changeIds)
            {
                // Both lookups rely on changeIds holding only ids present in the cache and in the
                // service data.
                var existingItem = collection.First(item => item.Id == id);
                var incomingData = newData.First(item => item.Id == id);
                // The incoming grade replaces the cached one, so the new flag, the extra info and
                // the related columns fetched on demand are copied over to survive the refresh.
                incomingData.IsNieuw = existingItem.IsNieuw;
                incomingData.CijferExtraInfo = existingItem.CijferExtraInfo;
                incomingData.CijferGerelateerdeKolommen = existingItem.CijferGerelateerdeKolommen;
                incomingData.LastSynchronized = syncDate;

                // Only average columns get a trend indicator: equal strings give None, a numeric
                // rise gives Higher (from "6" to "7"), any other numeric change gives Lower, and a
                // value that does not parse on either side gives None.
                if (existingItem.CijferKolom.KolomSoort == KolomSoort.Gemiddelden)
                {
                    if (existingItem.CijferStr == incomingData.CijferStr)
                    {
                        incomingData.IndicatorGemiddelde = GemiddelderesultaatIndicator.None;
                    }
                    else
                    {
                        if (double.TryParse(existingItem.CijferStr, out var existingItemValue)
                            && double.TryParse(incomingData.CijferStr, out var incomingDataValue))
                        {
                            if (incomingDataValue > existingItemValue)
                            {
                                incomingData.IndicatorGemiddelde = GemiddelderesultaatIndicator.Higher;
                            }
                            else
                            {
                                incomingData.IndicatorGemiddelde = GemiddelderesultaatIndicator.Lower;
                            }
                        }
                        else
                        {
                            incomingData.IndicatorGemiddelde = GemiddelderesultaatIndicator.None;
                        }
                    }
                }

                // The changed flag stays set until the grade is read: it is true if it was already
                // set or if CijferComparer sees a difference.
                incomingData.IsGewijzigd = existingItem.IsGewijzigd || !comparer.Equals(existingItem, incomingData);

                dataCache.Data.InsertOrReplaceCijfer(incomingData);
            }
        }

        /// <summary>
        /// Verandert de state van het object bij het lezen en geeft een boolean terug aan de roependen methode
        /// of de state is veranderd.
        /// </summary>
        /// <typeparam name="K">Het type object.</typeparam>
        /// <param name="item">Het object dat gewijzigd wordt.</param>
        /// <param name="cacheSchrijfActie">De actie die op de cache ondernomen moet worden.</param>
        /// <returns>True als er iets veranderd is, anders false.</returns>
        protected bool SetObjectState<K>(K item, Action cacheSchrijfActie) where K : BaseModel
        {
            var isChanged = false;

            if (item != null)
            {
                // The return value reports whether the item was new or changed before both flags
                // were cleared, which decides whether the cache write runs.
                isChanged = item.IsNieuw || item.IsGewijzigd;

                item.IsNieuw = false;
                item.IsGewijzigd = false;

                // The write action is skipped for items already read, so reading unchanged items
                // causes no cache write.
                if (isChanged)
                    cacheSchrijfActie();
            }

            return isChanged;
        }
    }
}
