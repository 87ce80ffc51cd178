/*
 * Fetches a person's latest grades and merges them into a cache held per user account. After each
 * merge it broadcasts whether anything changed. Synchronize announces the start, then calls Get.
 * Get maps the response to a timestamped model, merges it, saves the cache for the account and
 * sends the update message. When the new set differs from the cache, each new grade takes its read
 * state from the cached grade with the same id.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;

using Magister.Api.Comparer;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;

namespace Magister.Api.Providers
{
    public class LaatsteCijferProvider : ILaatsteCijferProvider
    {
        private readonly IRequestProviderActiveUserAccount requestProvider;
        private readonly ICache cache;
        private readonly IMessengerService messengerService;

        /// <summary>
        /// These are the message keys sent through the messenger service. Listeners for
        /// MESSAGE_CACHE_UPDATED receive a bool saying whether the merge changed the cache.
        /// </summary>
        public static readonly string MESSAGE_STARTED_SYNCHRONIZING = "LaatsteCijfer.StartingSynchronize";
        public static readonly string MESSAGE_CACHE_UPDATED = "LaatsteCijfer.CacheUpdated";

        public LaatsteCijferProvider(IRequestProviderActiveUserAccount requestProvider, ICache cache, IMessengerService messengerService)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException("requestProvider");
            this.cache = cache ?? throw new ArgumentNullException("cache");
            this.messengerService = messengerService ?? throw new ArgumentNullException("messengerService");
        }

        /// <summary>
        /// Loads the persisted LaatsteCijfers for the account from the cache, without a network
        /// call.
        /// </summary>
        public LaatsteCijfers GetCached(Guid userAccountId)
        {
            return this.cache.Load<LaatsteCijfers>(userAccountId);
        }

        public async Task<LaatsteCijfersDto> Synchronize(int persoonId, Guid userAccountId)
        {
            this.messengerService.Send(this, MESSAGE_STARTED_SYNCHRONIZING);

            return await Get(persoonId, userAccountId);
        }

        public async Task<LaatsteCijfersDto> Get(int persoonId, Guid userAccountId)
        {
            // If the request yields null, no merge, save or message happens, and null is returned.
            LaatsteCijfersDto laatsteCijfers = await this.requestProvider.GetAsync<LaatsteCijfersDto>(EndPoints.GetLaatsteCijfers(persoonId));

            if (laatsteCijfers != null)
            {
                //0. Create new LaatsteCijfers object from recieved dto.
                LaatsteCijfers modelCijfers = new LaatsteCijfers(laatsteCijfers, DateTime.Now);

                //1. Check if cache is null, if so, save recieved items.
                //   else add each item if not contains item in cache.
                bool cacheWasUpdated = this.MergeCache(modelCijfers);

                //3. Save cache.
                this.cache.Save<LaatsteCijfers>(userAccountId);
                
                //4. Send message if cache was updated.
                messengerService.Send(this, MESSAGE_CACHE_UPDATED, cacheWasUpdated);
            }

            // The raw dto is returned, not the merged model now held in the cache.
            return laatsteCijfers;
        }

        /// <summary>
        /// Replaces every cached item with its ZetGelezen(false) result. No Save is called here;
        /// the cache is saved on the next Get.
        /// </summary>
        public void ZetCijfersGelezen()
        {
            if (this.cache.LaatsteCijfers != null)
            {
                this.cache.LaatsteCijfers.Items = this.cache.LaatsteCijfers.Items.Select(item =>
                {
                    return item.ZetGelezen(false);
                }).ToList();
            }
        }

        /// <summary>
        /// Merge LaatsteCijfers cache with new LaatsteCijfers.
        /// </summary>
        /// <param name="nieuweCijfers">LaatsteCijfer model.</param>
        /// <returns>'true' if LaatsteCijfers cache was changed.</returns>
        private bool MergeCache(LaatsteCijfers nieuweCijfers)
        {
            if (nieuweCijfers == null)
            {
                throw new ArgumentNullException("nieuweCijfers", "Cannot merge 'null' with the LaatsteCijfers cache");
            }

            // On the first sync there is nothing to merge, so the new set is taken whole and
            // reported as a change.
            if (this.cache.LaatsteCijfers == null)
            {
                this.cache.LaatsteCijfers = nieuweCijfers;

                return true;
            }
            else
            {
                // When the comparer finds both sets equal, the cached items are kept, apart from
                // the ZetGelezen(false) re-mapping below. Only the sync time is updated, and the
                // result is reported as unchanged.
                if (LaatsteCijfersCacheComparerStatic.Equals(this.cache.LaatsteCijfers, nieuweCijfers))
                {
                    this.cache.LaatsteCijfers.LastSynchronized = nieuweCijfers.LastSynchronized;

                    this.cache.LaatsteCijfers.Items = this.cache.LaatsteCijfers.Items.Select(item =>
                    {
                        return item.ZetGelezen(false);
                    }).ToList();

                    return false;
                }
                else
                {
                    // Each new item's read state must be copied from the old cache before the next
                    // line replaces it. The lookup reads this.cache.LaatsteCijfers, so swapping
                    // the order would match items against themselves.
                    nieuweCijfers.Items = nieuweCijfers.Items.Select(ZetItemGelezenMetItemUitDeCache).ToList();

                    this.cache.LaatsteCijfers = nieuweCijfers;

                    return true;
                }
            }
        }

        private LaatsteCijfer ZetItemGelezenMetItemUitDeCache(LaatsteCijfer cijfer)
        {
            // Items are matched by LaatsteCijferIdComparerStatic. A grade that is not in the cache
            // gets null here, and that null is passed to ZetGelezenMet.
            var oudCijfer = this.cache.LaatsteCijfers.Items.FirstOrDefault(item2 => LaatsteCijferIdComparerStatic.Equals(cijfer, item2));

            return cijfer.ZetGelezenMet(oudCijfer);
        }
    }
}
