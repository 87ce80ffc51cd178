/*
 * Fetches a person's Absentie records for a UTC period from the remote endpoint, folds them into
 * the account's cache and reports progress through the messenger service. Synchronize announces
 * the start and delegates to GetPeriode, which requests the data, then either replaces the cached
 * set or rebuilds only the part overlapping the period, saves the cache and announces the update.
 * Items are matched by id so that ZetGelezenMet, ZetOpIsGelezen and ZetOpIsNieuw can carry or set
 * their state across refreshes. GetPeriode returns what the cache then loads, so a null response
 * yields the earlier cached data. PostAbsentieMelding submits a report and turns one kind of
 * bad-request reply into a pair of strings.
 */
using DravaRel.Utils.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using System.Net.Http;
using Magister.Api.Comparer;
using Magister.Api.EventArgs;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Base;
using Magister.Api.Enum;
using DravaRel.Utils.Http.ServiceExceptions;


namespace Magister.Api.Providers
{
    public class AbsentieProvider : IAbsentieProvider
    {
        /// <summary>
        /// Message keys passed to messengerService.Send; listeners tell the start of a
        /// synchronization from a finished cache write by these strings.
        /// </summary>
        public static readonly string MESSAGE_STARTED_SYNCHRONIZING = "AbsentieProvider.StartingSynchronize";
        public static readonly string MESSAGE_CACHE_UPDATED = "AbsentieProvider.CacheUpdated";

        private readonly IMessengerService messengerService;


        private readonly IRequestProviderActiveUserAccount requestProvider;
        private readonly ICache cache;

        public AbsentieProvider(IRequestProviderActiveUserAccount requestProvider, ICache cache, IMessengerService messengerService)
        {
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.cache = cache ?? throw new ArgumentNullException();
        }

        public Absenties GetCached(Guid userAccountId)
        {
            return cache.Load<Absenties>(userAccountId);
        }

        public IEnumerable<Absentie> GetPeriodeFromCache(PeriodUTC periodUTC, Guid userAccountId)
        {
            var cachedAbsenties = cache.Load<Api.Model.Absenties>(userAccountId);

            // Inclusive overlap test: for a period of 1 to 7 January, an item from 6 to 10 January
            // passes because 6 <= 7 and 10 >= 1. Yields null when nothing is cached for the
            // account.
            return cachedAbsenties?.Items.Where(absentie => absentie.Start <= periodUTC.End && absentie.Eind >= periodUTC.Begin);
        }

        public async Task<Api.Model.Absenties> Synchronize(PeriodUTC periodeUTC, SaveCacheMethod method, int personId, Guid userAccountId)
        {
            // Sent before the request, so listeners hear it even when the request later fails.
            messengerService.Send(this, MESSAGE_STARTED_SYNCHRONIZING);
            return await GetPeriode(periodeUTC, method, personId, userAccountId);
        }

        public async Task<Api.Model.Absenties> GetPeriode(PeriodUTC periodeUTC, SaveCacheMethod method, int personId, Guid userAccountId)
        {
            var endpoint = EndPoints.GetVerantwoordingV2(personId, periodeUTC.BeginISO8601DateOnly, periodeUTC.EndISO8601DateOnly);

            var response = await requestProvider.GetAsync<AbsentiesDto>(endpoint);

            // A null response skips the cache write and the update message; the method still
            // returns the cached data.
            if (response != null)
            {
                // Stamped with local time rather than UTC.
                var absenties = new Api.Model.Absenties(response, DateTime.Now);

                // Any other method value changes nothing in cache.Absenties, yet the cache is
                // still saved and the update message still sent.
                switch (method)
                {
                    case SaveCacheMethod.ReplaceCache:
                        cache.Absenties = ReplaceCacheObject(cache.Absenties, absenties);
                        break;

                    case SaveCacheMethod.MergeCache:
                        // Read through Load before cache.Absenties is reassigned, so it holds the
                        // period's items as they were before this refresh.
                        var cachedAbsenties = GetPeriodeFromCache(periodeUTC, userAccountId);
                        var serviceAbsenties = absenties.Items;
                        cache.Absenties = ReplaceAndMergeCacheObject(periodeUTC, cache.Absenties, cachedAbsenties, absenties);
                        break;
                }

                cache.Save<Absenties>(userAccountId);
                messengerService.Send(this, MESSAGE_CACHE_UPDATED);
            }

            var result = cache.Load<Absenties>(userAccountId);
            return result;
        }


        public async Task<(string Nummer, string Bericht)> PostAbsentieMelding(int personId, PeriodUTC ziekMeldPeriode, string opmerking)
        {
            // The request is an observable chain; awaiting it yields its last value, and a
            // successful post maps to two empty strings.
            return await requestProvider
                .PostAsync<HttpResponseMessage>(EndPoints.PostAbsentieMelding(personId), new AbsentieMeldingDto(ziekMeldPeriode.Begin.ToUniversalTime(), ziekMeldPeriode.End.ToUniversalTime(), opmerking))
                .Select(httpResponseMessage =>
            {
                return ("", "");
            })
            .Catch<(string meldingId, string afgekeurMelding), ServiceException>((ex) =>
            {
                // Only a ServiceException carrying a 400 whose Omschrijving contains the fixed
                // phrase is turned into a result; every other error is rethrown.
                if (ex.ResponseMessage.StatusCode == HttpStatusCode.BadRequest)
                {
                    var mag400 = JsonConvert.DeserializeObject<BadRequestDto>(ex.Content);
                    if (mag400.Omschrijving.Contains("De ziekmelding kon"))
                    {
                        // Every non-digit character is stripped to form the first string, so a
                        // text holding "12" and later "34" gives "1234"; the full text is the
                        // second string.
                        return Observable.Return<(string, string)>((Regex.Replace(mag400.Omschrijving, "[^\\d]", ""), mag400.Omschrijving));
                    }
                }
                return Observable.Throw<(string meldingId, string afgekeurMelding)>(ex);
            });
        }


        /// <summary>
        /// Changes only the in-memory cache object; nothing is saved here.
        /// </summary>
        public void ZetAbsentiesOpGelezen()
        {
            if (cache.Absenties != null)
            {
                cache.Absenties.Items = cache.Absenties.Items.Select(Absentie.ZetOpIsGelezen).ToList();
            }
        }

        /// <summary>
        /// A null cache gives the service object as is; a cache equal under AbsentiesComparerStatic
        /// is kept with the new LastSynchronized and every item passed through ZetOpIsGelezen;
        /// otherwise each service item gets ZetGelezenMet with the cached item of the same id, or
        /// null when there is none.
        /// </summary>
        private Api.Model.Absenties ReplaceCacheObject(Api.Model.Absenties cacheAbsenties, Api.Model.Absenties serviceAbsenties)
        {
            if (serviceAbsenties == null)
            {
                throw new ArgumentNullException(nameof(serviceAbsenties), "Cannot merge 'null' with the Absenties cache");
            }

            if (cacheAbsenties == null)
            {
                return serviceAbsenties;
            }

            if (AbsentiesComparerStatic.Equals(cacheAbsenties, serviceAbsenties))
            {
                cacheAbsenties.LastSynchronized = serviceAbsenties.LastSynchronized;
                cacheAbsenties.Items = cacheAbsenties.Items.Select(Absentie.ZetOpIsGelezen).ToList();
                return cacheAbsenties;
            }

            serviceAbsenties.Items = serviceAbsenties.Items.Select(absentie =>
            {
                var absentieInCache = cacheAbsenties.Items.FirstOrDefault(item2 => AbsentieIdComparerStatic.Equals(absentie, item2));
                return absentie.ZetGelezenMet(absentieInCache);
            }).ToList();

            return serviceAbsenties;
        }

        /// <summary>
        /// Cached items outside the period are kept after ZetOpIsGelezen, items overlapping it are
        /// dropped and replaced by the merged period items; the overlap test matches
        /// GetPeriodeFromCache so the two sets line up. LastSynchronized and AbsentieMeldenHref
        /// come from the service object.
        /// </summary>
        private Api.Model.Absenties ReplaceAndMergeCacheObject(PeriodUTC periodeUTC, Api.Model.Absenties completeCache, IEnumerable<Absentie> cachedPeriodeItems, Api.Model.Absenties servicePeriodeItems)
        {
            if (completeCache == null)
            {
                return servicePeriodeItems;
            }

            var serviceAbsenties = servicePeriodeItems.Items;

            var periodeItems = MergeAbsentieItems(cachedPeriodeItems, serviceAbsenties);

            completeCache.Items = completeCache.Items.Select(Absentie.ZetOpIsGelezen)
                .Where(absentie => !(absentie.Start <= periodeUTC.End && absentie.Eind >= periodeUTC.Begin))
                .Concat(periodeItems).ToList();
            completeCache.LastSynchronized = servicePeriodeItems.LastSynchronized;
            completeCache.AbsentieMeldenHref = servicePeriodeItems.AbsentieMeldenHref;

            return completeCache;
        }

        /// <summary>
        /// With cached ids {1,2} and service ids {2,3}: 1 is dropped, 2 becomes the service version
        /// carrying its cached state, and 3 is appended with ZetOpIsNieuw. Cached order is kept and
        /// new items come last.
        /// </summary>
        private IEnumerable<Absentie> MergeAbsentieItems(IEnumerable<Absentie> cachedAbsenties, IEnumerable<Absentie> serviceAbsenties)
        {
            if (serviceAbsenties == null)
            {
                throw new ArgumentNullException(nameof(serviceAbsenties), "Cannot merge 'null' with the Absenties cache");
            }

            if (cachedAbsenties.Any() == false)
            {
                return serviceAbsenties.Select(Absentie.ZetOpIsNieuw);
            }

            // SequenceEqual compares in order, so the same items in a different order take the
            // full merge path below.
            if (cachedAbsenties.SequenceEqual(serviceAbsenties, new AbsentieComparer()) == true)
            {
                return cachedAbsenties.Select(Absentie.ZetOpIsGelezen).ToList();
            }

            var idComparer = new AbsentieIdComparer();
            var deletedAbsenties = cachedAbsenties.Where(absentie => serviceAbsenties.Contains(absentie, idComparer) == false);
            var existingAbsenties = cachedAbsenties.Where(absentie => serviceAbsenties.Contains(absentie, idComparer));

            var news = serviceAbsenties.Where(absentie => cachedAbsenties.Contains(absentie, idComparer) == false).Select(Absentie.ZetOpIsNieuw);

            return cachedAbsenties.Where(absentie => deletedAbsenties.Contains(absentie, idComparer) == false)
                                  .Select(absentie => SelectAbsentieGelezen(absentie, existingAbsenties, serviceAbsenties, idComparer)).Concat(news).ToList();
        }

        /// <summary>
        /// The First lookup by Id finds a match because callers pass only items whose id is in the
        /// service set.
        /// </summary>
        private Absentie SelectAbsentieGelezen(Absentie currentAbsentie, IEnumerable<Absentie> absentiesToEdit, IEnumerable<Absentie> serviceAbsenties, IEqualityComparer<Absentie> comparer)
        {
            if (absentiesToEdit.Contains(currentAbsentie, comparer))
            {
                var cached = currentAbsentie;
                var serviced = serviceAbsenties.First(abs => abs.Id == currentAbsentie.Id);

                currentAbsentie = serviced.ZetGelezenMet(cached);
            }

            // Cleared on whichever object is returned, so no kept item comes out flagged as new.
            currentAbsentie.IsNieuw = false;

            return currentAbsentie;
        }
    }
}
