/*
 * Supplies a student's education details (registration id, class, study, profiles, mentors, exam
 * and student numbers), either straight from a shared data cache or by fetching them remotely. An
 * external request is made only when the cache's last-checked time is more than five minutes old.
 * A successful fetch overwrites the cached value and its timestamp. A failed fetch falls back to
 * whatever the cache holds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Exceptions;
using Magister.Api.Helper;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using Magister.Api.Service.Response;

namespace Magister.Api.Providers
{
    public class OpleidingenProvider : IOpleidingenProvider
    {
        private readonly IRequestProviderActiveUserAccount requestProvider;
        private readonly IDataCache dataCache;

        public OpleidingenProvider(IRequestProviderActiveUserAccount requestProvider, IDataCache dataCache)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.dataCache = dataCache;
        }

        public async Task<OpleidingGegevens> GetOpleidingsGegevensAsync(Source source, int personId)
        {
            switch (source)
            {
                case Source.Internal:
                    return GetFromCache();
                case Source.External:
                    // Example: last checked at 10:00 means a call at 10:04 returns the cache,
                    // while a call at 10:06 fetches.
                    if (dataCache.Data.OpleidingGegevensLastCheckedDateTime.AddMinutes(5) < DateTime.Now)
                    {
                        var opleidingenGegevens = await ExternalGetOpleidingsGegegvensAsync(personId).ConfigureAwait(false);
                        // A null result means the base request failed; the timestamp stays
                        // unchanged, so the next External call tries again.
                        if (opleidingenGegevens == null)
                        {
                            return GetFromCache();
                        }

                        dataCache.Data.OpleidingGegevens = opleidingenGegevens;
                        dataCache.Data.OpleidingGegevensLastCheckedDateTime = DateTime.Now;
                        return opleidingenGegevens;
                    }

                    return GetFromCache();
                default:
                    return new OpleidingGegevens();
            }
        }

        /// <summary>
        /// True when the last check plus expirationTime falls before pointInTime, e.g. 10:00 + 5
        /// min &lt; 10:06.
        /// </summary>
        public bool IsOpleidingsGegevensCachedTimeExpired(TimeSpan expirationTime, DateTime pointInTime)
        {
            return dataCache.Data.OpleidingGegevensLastCheckedDateTime.Add(expirationTime) < pointInTime;
        }

        public OpleidingGegevens GetFromCache()
        {
            return dataCache.Data.OpleidingGegevens;
        }

        private async Task<OpleidingGegevens> ExternalGetOpleidingsGegegvensAsync(int personId)
        {
            var mentoren = new List<Mentor>();
            var opleidingGegevens = new OpleidingGegevens();
            OpleidingsGegevensDto gegevens = null;
            try
            {
                gegevens = await requestProvider.GetAsync<OpleidingsGegevensDto>(EndPoints.GetOpleidingsGegevens(personId));
            }
            catch (OngeldigeSessieInvalidRefreshTokenException)
            {
                throw;
            }
            catch (Exception)
            {
                // Any other failure yields null, which GetOpleidingsGegevensAsync answers with
                // cached data.
                return null;
            }

            var now = DateTime.UtcNow;

            // Asks for registrations from now until the end of the current lesson period. A
            // NullReferenceException in the projection, such as from a null response, becomes an
            // empty list.
            var result = await requestProvider.GetAsync<AanmeldingResponse>(EndPoints.GetHuidigeAanmeldingen(personId, now, DateTimeHelper.GetLesperiodeEinde(now)))
                .Select(response => response.Items.ToList())
                .Catch((NullReferenceException ex) => Observable.Return(new List<AanmeldingDto>()));
            var aanmeldingen = result;
            var aanmelding = aanmeldingen.ActieveOrDefault(now);


            // Without a current registration, only Examennummer and Stamnummer are filled in
            // below.
            if (aanmelding != null)
            {
                //get klassenmentoren
                List<MentorDto> mentorenDto = await GetKlassenMentorenAsync(aanmelding.Groep.Id);

                MentorDto persoonlijkeMentorDto;
                // A failing personal-mentor request is tolerated, but a failing class-mentor
                // request above propagates out of this method.
                try
                {
                    persoonlijkeMentorDto = await GetPersoonLijkeMentorAsync(aanmelding.Id);
                }
                catch
                {
                    persoonlijkeMentorDto = null;
                }

                var klassenMentoren = mentorenDto.ToModel();
                var persoonlijkeMentor = persoonlijkeMentorDto.ToModel();

                // The personal mentor, when present, is placed ahead of the class mentors in the
                // list.
                if (persoonlijkeMentor != null)
                {
                    mentoren.Add(persoonlijkeMentor);
                }

                mentoren.AddRange(klassenMentoren);

                opleidingGegevens.Id = aanmelding.Id;
                opleidingGegevens.KlasOmschrijving = aanmelding.Groep.Omschrijving;
                opleidingGegevens.StudieOmschrijving = aanmelding.Studie.Code;
                opleidingGegevens.Mentoren = mentoren;

                // Profile codes "NT" and "NG" become "NT, NG"; no profiles give an empty string.
                opleidingGegevens.ProfielCodes = string.Join(", ", aanmelding.Profielen.Select(p => p.Code));
            }

            // gegevens is non-null here, because a failed request already returned null.
            opleidingGegevens.Examennummer = gegevens.Examennummer;
            opleidingGegevens.Stamnummer = gegevens.Stamnummer;

            return opleidingGegevens;
        }


        private async Task<MentorDto> GetPersoonLijkeMentorAsync(int aanmeldingId)
        {
            return await requestProvider.GetAsync<MentorDto>(EndPoints.GetPersoonlijkeMentorGetEndpoint(aanmeldingId));
        }

        private async Task<List<MentorDto>> GetKlassenMentorenAsync(int groepId)
        {
            // Only the Items of the response are returned.
            return (await requestProvider.GetAsync<MentorenResponse>(EndPoints.GetKlassenMentorenGetEndpoint(groepId))).Items;
        }
    }
}
