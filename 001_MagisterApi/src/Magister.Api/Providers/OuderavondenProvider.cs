/*
 * Keeps the Uitnodigingen in the cache in step with the server for one user account. It fetches
 * them through requestProvider, fills each with its Ouderavond configuration, personeelkeuzes,
 * gespreksverzoeken and inschrijving, and writes inschrijvingen and afmeldingen back. Edits to the
 * inschrijving of a cached Uitnodiging are made in place without a server call;
 * SendOuderavondInschrijving later submits them. Changes are saved with cache.Save for the account
 * and, except for the weergave status, followed by a message under one of three keys. The sync
 * methods first call CheckUserAccountAndCreateCache; the edit methods do not, so they need an
 * earlier sync to have filled the cache.
 */
using Magister.Api.Interface;
using Magister.Api.Model.Mapper;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Base;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Dto.Ouderavonden;
using Magister.Api.Service.Interface;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Utils.Http.ServiceExceptions;

namespace Magister.Api.Providers
{
    public class OuderavondenProvider : IOuderavondenProvider
    {
        /// <summary>
        /// Message keys for messengerService: this one after a full sync, the next with the id of
        /// one changed Uitnodiging, the last when a hint flag changes.
        /// </summary>
        public static readonly string MESSAGE_UITNODIGINGEN_UPDATED = "OuderavondenProvider.OuderavondenUpdated";
        public static readonly string MESSAGE_UITNODIGING_UPDATED = "OuderavondenProvider.OuderavondUpdated";
        public static readonly string MESSAGE_HINT_UPDATED = "OuderavondenProvider.HintUpdated";

        private readonly IRequestProviderActiveUserAccount requestProvider;
        private readonly ICache cache;
        private readonly IMessengerService messengerService;

        /// <summary>
        /// All three dependencies are required; a null argument throws ArgumentNullException.
        /// </summary>
        public OuderavondenProvider(IRequestProviderActiveUserAccount requestProvider, ICache cache, IMessengerService messengerService)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.cache = cache ?? throw new ArgumentNullException(nameof(cache));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
        }

        public Uitnodigingen GetCachedUitnodigingen(System.Guid userAccountId) => cache.Load<Uitnodigingen>(userAccountId);
        /// <summary>
        /// Looks up by Uitnodiging Id and returns null when none matches; Items is read directly,
        /// so the cache must already hold Uitnodigingen for the account.
        /// </summary>
        public Uitnodiging GetCachedUitnodiging(System.Guid userAccountId, int uitnodigingId) => cache.Load<Uitnodigingen>(userAccountId).Items.FirstOrDefault(u => u.Id == uitnodigingId);
        /// <summary>
        /// Matches on the Ouderavond id rather than the Uitnodiging id; the first match wins.
        /// </summary>
        private Uitnodiging GetCachedUitnodigingByOuderavondId(System.Guid userAccountId, int ouderavondId) => cache.Load<Uitnodigingen>(userAccountId).Items.FirstOrDefault(u => u.Ouderavond.Id == ouderavondId);

        /// <summary>
        /// Refreshes the status at most once per ten minutes: with LastSynchronizedStatus at 12:00,
        /// a call at 12:05 does nothing and a call at 12:11 fetches and saves. No message is sent
        /// for this change.
        /// </summary>
        public async Task GetOuderavondWeergaveStatus(System.Guid userAccountId)
        {
            CheckUserAccountAndCreateCache(userAccountId);
            if (cache.Uitnodigingen.LastSynchronizedStatus.AddMinutes(10) < DateTime.UtcNow)
            {
                cache.Uitnodigingen.Status = await GetOuderavondWeergaveStatus();
                cache.Uitnodigingen.LastSynchronizedStatus = DateTime.UtcNow;
                cache.Save<Uitnodigingen>(userAccountId);
            }
        }

        /// <summary>
        /// The cast does not check the value, so a status number outside the enum passes through
        /// unchanged.
        /// </summary>
        private async Task<OuderavondWeergaveStatus> GetOuderavondWeergaveStatus()
        {
            var response = await requestProvider.GetAsync<OuderavondWeergaveStatusDto>(EndPoints.GetOuderavondWeergavestatus());

            return (OuderavondWeergaveStatus)response.Status;
        }

        /// <summary>
        /// A persoonId of 0 or less throws before any cache or network work.
        /// </summary>
        public async Task GetOuderavondUitnodigingen(int persoonId, System.Guid userAccountId)
        {
            if (persoonId <= 0)
            {
                throw new ArgumentException("persoonId kan niet kleiner of gelijk aan 0 zijn.");
            }

            CheckUserAccountAndCreateCache(userAccountId);

            var result = await requestProvider.GetAsync<OuderavondenUitnodigingenDto>(EndPoints.GetOuderavondenUitnodigingen());

            // A null response leaves the cache, LastSynchronized and subscribers untouched.
            if (result != null)
            {
                // Cached Uitnodigingen that are no longer in the server list are dropped before
                // the merge.
                cache.Uitnodigingen.RemoveMissingUitnodigingen(result.Items);
                // Items are handled concurrently, but within one item its requests run one after
                // another.
                await Task.WhenAll(result.Items.Select(async uitnodigingDto =>
                {
                    // The cache entry is created or updated first, so the later fields are set on
                    // the cached instance.
                    var uitnodiging = cache.Uitnodigingen.CreateOrUpdateUitnodiging(uitnodigingDto);
                    var ouderavond = await GetOuderavondFromUitnodiging(persoonId, uitnodigingDto.Ouderavond.Id);
                    var personeelkeuzes = await GetMogelijkePersoneelkeuzes(uitnodigingDto.Id);
                    var gespreksverzoeken = await GetGespreksverzoeken(uitnodigingDto.Ouderavond.Id);
                    // An IdInschrijving of 0 yields null here without a request.
                    var inschrijving = await GetInschrijving(uitnodigingDto.IdInschrijving);

                    // Only the configuratie is taken from the separately fetched Ouderavond.
                    uitnodiging.Ouderavond.OuderavondConfiguratie = ouderavond.OuderavondConfiguratie;
                    uitnodiging.UpdateMogelijkePersoneelkeuzes(personeelkeuzes);
                    uitnodiging.Ouderavond.GespreksVerzoeken = gespreksverzoeken;
                    uitnodiging.UpdateOuderavondInschrijving(inschrijving);
                }));
                // Reached only after every item succeeds; if any request fails, WhenAll throws, so
                // nothing is saved or announced, while entries already updated in memory stay so.
                cache.Uitnodigingen.LastSynchronized = DateTime.UtcNow;
                SaveCacheAndSendUpdate(userAccountId);
            }
        }

        /// <summary>
        /// Same endpoint as GetUitnodigingDto, but keeps only the Ouderavond part of the response.
        /// </summary>
        private async Task<Ouderavond> GetOuderavondFromUitnodiging(int persoonId, int ouderavondId)
        {
            var dto = await requestProvider.GetAsync<OuderavondUitnodigingDto>(EndPoints.GetOuderavondUitnodiging(persoonId, ouderavondId));

            return new Ouderavond(dto.Ouderavond);
        }

        private async Task<OuderavondUitnodigingDto> GetUitnodigingDto(int persoonId, int ouderavondId)
        {
            return await requestProvider.GetAsync<OuderavondUitnodigingDto>(EndPoints.GetOuderavondUitnodiging(persoonId, ouderavondId));
        }

        /// <summary>
        /// Sends the whole Uitnodiging as mapped by OuderavondMapper; the response body is ignored.
        /// </summary>
        private async Task PutOuderavondUitnodiging(Uitnodiging uitnodiging)
        {
            await requestProvider.PutAsync<IgnoreResponseContent>(EndPoints.PutOuderavondUitnodiging(uitnodiging.Id), OuderavondMapper.ToDto(uitnodiging));
        }

        public async Task SendOuderavondAfmelding(System.Guid userAccountId, Uitnodiging uitnodiging)
        {
            try
            {
                // The flag is set before the PUT because the dto is mapped from this object.
                uitnodiging.IsAfgemeld = true;
                await PutOuderavondUitnodiging(uitnodiging);
            }
            catch
            {
                // On failure the flag is restored and the exception rethrown, so the caller's
                // object is left as it was.
                uitnodiging.IsAfgemeld = false;
                throw;
            }

            // After success the inschrijving is reset to an empty one for IdPersoon; with
            // HasInschrijvingen false, a later SendOuderavondInschrijving takes the POST path.
            uitnodiging.HasInschrijvingen = false;
            uitnodiging.IdInschrijving = 0;
            uitnodiging.OuderavondInschrijving = new OuderavondInschrijving(uitnodiging.IdPersoon);
            // No refetch follows; the local state is taken as current.
            cache.Uitnodigingen.LastSynchronized = DateTime.UtcNow;
            SaveCacheAndSendUpdate(userAccountId, uitnodiging.Id);
        }

        public async Task SendOuderavondInschrijving(System.Guid userAccountId, Uitnodiging uitnodiging)
        {
            // Cleared in memory only; it is saved later by UpdateOuderavondInschrijving, and only
            // if the request succeeds.
            cache.Uitnodigingen.ShowMustInschrijvenHint = false;

            // An existing inschrijving is replaced by PUT on IdInschrijving; otherwise a new one
            // is POSTed for the Ouderavond.
            if (uitnodiging.HasInschrijvingen)
            {
                await PutOuderavondInschrijving(userAccountId, uitnodiging);
            }
            else
            {
                await PostOuderavondInschrijving(userAccountId, uitnodiging);
            }
        }

        private async Task PostOuderavondInschrijving(System.Guid userAccountId, Uitnodiging uitnodiging)
        {
            await PostInschrijving(uitnodiging);

            await UpdateOuderavondInschrijving(userAccountId, uitnodiging);
        }

        private async Task PutOuderavondInschrijving(System.Guid userAccountId, Uitnodiging uitnodiging)
        {
            await PutInschrijving(uitnodiging);

            await UpdateOuderavondInschrijving(userAccountId, uitnodiging);
        }

        /// <summary>
        /// Same body as PutInschrijving; only the endpoint differs, keyed by Ouderavond id rather
        /// than IdInschrijving.
        /// </summary>
        private async Task PostInschrijving(Uitnodiging uitnodiging)
        {
            await requestProvider.PostAsync<IgnoreResponseContent>(EndPoints.PostOuderavondInschrijving(uitnodiging.Ouderavond.Id), OuderavondMapper.ToDto(uitnodiging.OuderavondInschrijving, uitnodiging.Ouderavond));
        }

        private async Task PutInschrijving(Uitnodiging uitnodiging)
        {
            await requestProvider.PutAsync<IgnoreResponseContent>(EndPoints.PutOuderavondInschrijving(uitnodiging.IdInschrijving), OuderavondMapper.ToDto(uitnodiging.OuderavondInschrijving, uitnodiging.Ouderavond));
        }

        /// <summary>
        /// Rereads the Uitnodiging from the server, so an IdInschrijving created by a POST appears
        /// here, then loads that inschrijving. Both are applied to the cached instance with the
        /// same Id, which may be a different object from the argument and must exist in the cache.
        /// </summary>
        private async Task UpdateOuderavondInschrijving(System.Guid userAccountId, Uitnodiging uitnodiging)
        {
            var updated = await GetUitnodigingDto(uitnodiging.IdPersoon, uitnodiging.Ouderavond.Id);
            var inschrijving = await GetInschrijving(updated.IdInschrijving);
            var updatedUitnodiging = GetCachedUitnodiging(userAccountId, uitnodiging.Id);

            updatedUitnodiging.Update(updated);
            updatedUitnodiging.UpdateOuderavondInschrijving(inschrijving);
            cache.Uitnodigingen.LastSynchronized = DateTime.UtcNow;
            // The message carries the id returned by the server.
            SaveCacheAndSendUpdate(userAccountId, updated.Id);
        }

        private async Task<List<OuderavondGespreksverzoek>> GetGespreksverzoeken(int ouderavondId)
        {
            var dtos = await requestProvider.GetAsync<ListDto<OuderavondGespreksverzoekDto>>(EndPoints.GetOuderavondGespreksverzoeken(ouderavondId));

            return dtos.Items.Select(dto => new OuderavondGespreksverzoek(dto)).ToList();
        }

        /// <summary>
        /// Awaiting the observable yields its last value. A ServiceNotFoundException becomes an
        /// empty list so the sync goes on; other errors still propagate.
        /// </summary>
        private async Task<List<OuderavondPersoneel>> GetMogelijkePersoneelkeuzes(int uitnodigingId)
        {
            var items = await requestProvider.GetAsync<ListDto<OuderavondPersoneelDto>>(EndPoints.GetUitnodigingPersoneel(uitnodigingId)).Select(dto => dto.Items).Catch((ServiceNotFoundException ex) => Observable.Return(new List<OuderavondPersoneelDto>()));

            return items.Select(persKeuze => new OuderavondPersoneel(persKeuze)).ToList();
        }

        /// <summary>
        /// An id of 0 means no inschrijving: null is returned without a request.
        /// </summary>
        private async Task<OuderavondInschrijving> GetInschrijving(int inschrijvingId)
        {
            if (inschrijvingId == 0)
            {
                return null;
            }

            var dto = await requestProvider.GetAsync<OuderavondInschrijvingDto>(EndPoints.GetOuderavondInschrijving(inschrijvingId));

            // Stamped with the current UTC time.
            return new OuderavondInschrijving(dto, DateTime.UtcNow);
        }

        /// <summary>
        /// Edits the cached inschrijving only, then saves and announces it; the server sees the
        /// change on the next SendOuderavondInschrijving.
        /// </summary>
        public void SetDagdeelBeschikbaar(System.Guid userAccountId, Ouderavond ouderavond, Dagdeel dagdeel, bool beschikbaar)
        {
            var uitnodiging = GetCachedUitnodigingByOuderavondId(userAccountId, ouderavond.Id);
            uitnodiging.OuderavondInschrijving.SetDagdeelBeschikbaar(dagdeel, beschikbaar);
            SaveCacheAndSendUpdate(userAccountId, uitnodiging.Id);
        }

        public void SetVoorkeurDagdeel(System.Guid userAccountId, Ouderavond ouderavond, Dagdeel dagdeel)
        {
            var uitnodiging = GetCachedUitnodigingByOuderavondId(userAccountId, ouderavond.Id);
            uitnodiging.OuderavondInschrijving.SetVoorkeurDagdeel(dagdeel);
            SaveCacheAndSendUpdate(userAccountId, uitnodiging.Id);
        }

        public void RemoveVoorkeurDagdeel(System.Guid userAccountId, Ouderavond ouderavond)
        {
            var uitnodiging = GetCachedUitnodigingByOuderavondId(userAccountId, ouderavond.Id);
            uitnodiging.OuderavondInschrijving.RemoveDagdeelVoorkeur();
            SaveCacheAndSendUpdate(userAccountId, uitnodiging.Id);
        }

        public void SetDagdeelTijdwens(System.Guid userAccountId, Ouderavond ouderavond, Dagdeel dagdeel, GlobaleTijdwens keuze)
        {
            var uitnodiging = GetCachedUitnodigingByOuderavondId(userAccountId, ouderavond.Id);
            uitnodiging.OuderavondInschrijving.SetDagdeelTijdwens(dagdeel, keuze);
            SaveCacheAndSendUpdate(userAccountId, uitnodiging.Id);
        }

        /// <summary>
        /// Looks up by Uitnodiging id, unlike the dagdeel methods, which look up by Ouderavond id.
        /// </summary>
        public void RemovePersoneelkeuze(System.Guid userAccountId, int uitnodigingId, Personeelkeuze keuze)
        {
            var uitnodiging = GetCachedUitnodiging(userAccountId, uitnodigingId);
            uitnodiging.OuderavondInschrijving.RemovePersoneelkeuze(keuze);
            SaveCacheAndSendUpdate(userAccountId, uitnodigingId);
        }

        /// <summary>
        /// Each hint method clears one flag, saves, and sends the hint message instead of an
        /// Uitnodiging message.
        /// </summary>
        public void RemoveDubbeleDuurHint(System.Guid userAccountId)
        {
            cache.Uitnodigingen.ShowDubbeleDuurHint = false;
            SaveCacheAndSendHintUpdate(userAccountId);
        }

        public void RemoveMustInschrijvenHint(System.Guid userAccountId)
        {
            cache.Uitnodigingen.ShowMustInschrijvenHint = false;
            SaveCacheAndSendHintUpdate(userAccountId);
        }

        public void RemoveMultiOuderavondenHint(System.Guid userAccountId)
        {
            cache.Uitnodigingen.ShowMultiOuderavondenHint = false;
            SaveCacheAndSendHintUpdate(userAccountId);
        }

        /// <summary>
        /// Same lookup and save path as RemovePersoneelkeuze.
        /// </summary>
        public void UpdatePersoneelkeuze(System.Guid userAccountId, int uitnodigingId, Personeelkeuze keuze)
        {
            var uitnodiging = GetCachedUitnodiging(userAccountId, uitnodigingId);
            uitnodiging.OuderavondInschrijving.UpdatePersoneelkeuze(keuze);
            SaveCacheAndSendUpdate(userAccountId, uitnodigingId);
        }

        private void CheckUserAccountAndCreateCache(System.Guid userAccountId)
        {
            // An empty Guid would address no account, so it is rejected.
            if (userAccountId == System.Guid.Empty)
            {
                throw new ArgumentException("userAccountId kan niet een lege Guid zijn.");
            }
            // A fresh Uitnodigingen is assigned only when the in-memory value is null and Load
            // also returns null for the account; otherwise the existing state is kept.
            if (cache.Uitnodigingen == null && cache.Load<Uitnodigingen>(userAccountId) == null)
            {
                cache.Uitnodigingen = new Uitnodigingen();
            }
        }

        /// <summary>
        /// Saves before sending, so subscribers that read the cache on the message find the saved
        /// state.
        /// </summary>
        private void SaveCacheAndSendUpdate(System.Guid userAccountId)
        {
            cache.Save<Uitnodigingen>(userAccountId);
            messengerService.Send<IOuderavondenProvider>(this, MESSAGE_UITNODIGINGEN_UPDATED);
        }

        /// <summary>
        /// Same order as above; the message names the one Uitnodiging that changed.
        /// </summary>
        private void SaveCacheAndSendUpdate(System.Guid userAccountId, int uitnodigingId)
        {
            cache.Save<Uitnodigingen>(userAccountId);
            messengerService.Send<IOuderavondenProvider, int>(this, MESSAGE_UITNODIGING_UPDATED, uitnodigingId);
        }

        /// <summary>
        /// Same order again, with the hint key so listeners can refresh only hint flags.
        /// </summary>
        private void SaveCacheAndSendHintUpdate(System.Guid userAccountId)
        {
            cache.Save<Uitnodigingen>(userAccountId);
            messengerService.Send<IOuderavondenProvider>(this, MESSAGE_HINT_UPDATED);
        }
    }
}
