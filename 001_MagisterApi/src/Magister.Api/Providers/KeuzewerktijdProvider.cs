/*
 * Reads, and caches, a person's keuzewerktijd for a period, and posts or deletes enrolments. The
 * cache is keyed by the full request endpoint. A static semaphore lets only one caller at a time
 * check the cache and, on a miss, fetch and store the response. Posting or deleting an enrolment
 * empties the whole cache, so the next read goes back to the API.
 */
using Magister.Api.Helper;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using Magister.Api.Service.Response;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Magister.Api.EventArgs;
using DravaRel.Utils;
using Magister.Api.Interface;

namespace Magister.Api.Providers
{
    public class KeuzewerktijdProvider : IKeuzewerktijdProvider
    {
        /// <summary>
        /// The key is the complete endpoint string, so each person and period combination has its
        /// own entry. Post and delete clear it entirely.
        /// </summary>
        private readonly IMemoryCache<string, KeuzewerktijdResponse> keuzewerktijdCache;
        private readonly IRequestProviderActiveUserAccount requestProvider;

        public KeuzewerktijdProvider(IRequestProviderActiveUserAccount requestProvider, IMemoryCache<string, KeuzewerktijdResponse> keuzewerktijdCache)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException("requestProvider");
            this.keuzewerktijdCache = keuzewerktijdCache ?? throw new ArgumentNullException("keuzewerktijdCache");
        }

        /// <summary>
        /// Static, so it is shared by every instance. With a count of 1, two concurrent reads of
        /// the same uncached period cannot both miss and both send a request.
        /// </summary>
        private static readonly System.Threading.SemaphoreSlim semaphoreSlim = new System.Threading.SemaphoreSlim(1, 1);
        public async Task<Keuzewerktijd> GetKeuzewerktijdAsync(Period period, int personId)
        {
            // The period is turned into UTC first, so the endpoint, and with it the cache key, is
            // the same whatever local time zone the caller used.
            var periodUTC = new PeriodUTC(period.Begin, period.End);

            string keuzeWerkTijdGetEndpoint = EndPoints.GetKeuzeWerkTijdGetEndpoint(personId, periodUTC.Begin.ToString("yyyy-MM-dd+HH:mm"), periodUTC.End.ToString("yyyy-MM-dd+HH:mm"));

            // The wait happens before the try, so the finally releases only a slot that was
            // actually taken.
            await semaphoreSlim.WaitAsync();

            KeuzewerktijdResponse response;
            try
            {
                response = keuzewerktijdCache.Get(keuzeWerkTijdGetEndpoint);

                // On a miss the response is fetched and stored. If the request throws, nothing is
                // cached and the finally still releases the semaphore.
                if (response == null)
                {
                    response = await requestProvider.GetAsync<KeuzewerktijdResponse>(keuzeWerkTijdGetEndpoint);

                    keuzewerktijdCache.Upsert(keuzeWerkTijdGetEndpoint, response);
                }
            }
            finally
            {
                semaphoreSlim.Release();
            }

            // A null response, or one with no Items, yields null. Otherwise only the first item is
            // mapped.
            if (response?.Items.Count > 0)
            {
                Keuzewerktijd keuzewerktijd = KeuzewerktijdMapper.ToModel(response.Items.FirstOrDefault());
                // keuzewerktijd2 refers to the same object, so sorting its Keuzes descending by
                // OrderByVol also sorts the returned keuzewerktijd.
                Keuzewerktijd keuzewerktijd2 = keuzewerktijd;
                keuzewerktijd2.Keuzes = keuzewerktijd2.Keuzes.OrderByDescending(x => x.OrderByVol).ToList();

                return keuzewerktijd;
            }

            return null;
        }

        public async Task<KeuzewerktijdKeuze> PostInschrijvingAsync(KeuzewerktijdKeuze keuze, int personId, string originId = "")
        {
            // The cache is cleared before posting, so a later read cannot serve the state from
            // before the enrolment.
            keuzewerktijdCache.Clear();

            var response = await requestProvider.PostAsync<System.Net.Http.HttpResponseMessage>(EndPoints.GetKeuzeWerkTijdPostEndpoint(personId), Model.Mapper.KeuzewerktijdMapper.ToDto(keuze));

            // The response is not inspected. The caller gets back the same keuze it passed in.
            return keuze;
        }

        public async Task<bool> DeleteInschrijvingAsync(int keuzewerktijdId, int personId, string originId = "")
        {
            keuzewerktijdCache.Clear(); //clear cache on delete so changes will be API reflected when reloading keuzewerktijd

            var response = await requestProvider.DeleteAsync<System.Net.Http.HttpResponseMessage>(EndPoints.GetKeuzeWerkTijdDeleteEndpoint(personId, keuzewerktijdId));

            // The result is true only when the delete request returned a success status code.
            return response.IsSuccessStatusCode;
        }
    }
}
