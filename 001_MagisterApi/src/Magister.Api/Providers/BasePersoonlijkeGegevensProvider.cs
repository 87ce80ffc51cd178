/*
 * Loads a person's personal data (communication details and person record) from a remote service,
 * keeps it in a shared data cache and sends communication changes back.
 * GetPersoonlijkeGegevensAsync picks between the cached copy and a fresh fetch based on the
 * requested Source. The fetch makes a profile request and then an account request, and maps each
 * response only when it carries data. The privilege checks ask the given user account for write
 * access to the mobile number, email and private email fields.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Helper;
using Magister.Api.Model;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using DravaRel.Models.Entities.Accounts;
using UserAccount = Magister.Api.Model.UserAccount;
using System.Reactive.Linq;

namespace Magister.Api.Providers
{
    public abstract class BasePersoonlijkeGegevensProvider
    {
        /// <summary>
        /// Every remote call in this class goes through this provider, so subclasses cannot reach
        /// it directly.
        /// </summary>
        private readonly IRequestProviderActiveUserAccount requestProvider;
        protected readonly IDataCache dataCache;
        protected readonly IMessengerService messengerService;
        public BasePersoonlijkeGegevensProvider(IRequestProviderActiveUserAccount requestProvider,
            IDataCache dataCache, IMessengerService messengerService)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.dataCache = dataCache ?? throw new ArgumentNullException(nameof(dataCache));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));
        }

        public async Task<PersoonlijkeGegevens> GetPersoonlijkeGegevensAsync(Source source, int personId)
        {
            // The cache is read before the switch, so an unknown source still does the lookup
            // before returning an empty object.
            var persoonlijkeGegevensFromCache = GetFromCache(personId);
            switch (source)
            {
                case Source.Internal:
                    return persoonlijkeGegevensFromCache;

                case Source.External:
                    // Entries older than five minutes are refreshed, for example one synchronized
                    // at 10:00 is served from cache at 10:04 but fetched again at 10:06.
                    if (persoonlijkeGegevensFromCache == null || persoonlijkeGegevensFromCache.LastSynchronized.AddMinutes(5) < DateTime.Now)
                    {
                        persoonlijkeGegevensFromCache = await ExternalGetPersoonlijkeGegegvensAsync(personId);
                        // The fetch method is virtual, so the timestamp is set here again to keep
                        // the freshness check working even if an override leaves it unset.
                        persoonlijkeGegevensFromCache.LastSynchronized = DateTime.Now;
                        dataCache.Data.InsertOrReplacePersoonlijkeGegevens(personId, persoonlijkeGegevensFromCache);
                        return persoonlijkeGegevensFromCache;
                    }

                    return persoonlijkeGegevensFromCache;

                // Unknown Source values give an empty object rather than null.
                default:
                    return new PersoonlijkeGegevens();
            }
        }

        public virtual async Task<PersoonlijkeGegevens> ExternalGetPersoonlijkeGegegvensAsync(int personId)
        {
            var persoonlijkeGegevens = new PersoonlijkeGegevens();
            persoonlijkeGegevens.PersoonIdPersoonlijkeGegevens = personId;

            // The profile request comes first, and its communication data is mapped before the
            // account request is made.
            var communicatieDto = await requestProvider.GetAsync<CommunicatieDto>(EndPoints.GetProfielGetEndpoint(personId));
            HandleCommunicatieResponse(communicatieDto, persoonlijkeGegevens);

            var account = await requestProvider.GetAsync<AccountDto>(EndPoints.GetAccount).GetAwaiter();
            HandleAccountResponse(account, persoonlijkeGegevens);


            persoonlijkeGegevens.LastSynchronized = DateTime.Now;
            return persoonlijkeGegevens;
        }


        public bool HeeftMobielWijzigRecht(UserAccount activeUserAccount)
        {
            return activeUserAccount.HasPrivilege(PrivilegeName.MobielAdres, AccessType.WriteOnly);
        }

        public bool HeeftEmailWijzigRecht(UserAccount activeUserAccount)
        {
            return activeUserAccount.HasPrivilege(PrivilegeName.EmailAdres, AccessType.WriteOnly);
        }

        public bool HeeftEmailPriveWijzigRecht(UserAccount activeUserAccount)
        {
            return activeUserAccount.HasPrivilege(PrivilegeName.PrivateEmail, AccessType.WriteOnly);
        }


        public async Task<bool> UpdatePersoonlijkeGegevens(PersoonlijkeGegevens persoonlijkeGegevens, int personId)
        {
            var communicatieDto = new CommunicatieDto()
            {
                Mobiel = persoonlijkeGegevens.Communicatie.Mobiel,
                Email = persoonlijkeGegevens.Communicatie.Email,
                EmailPrive = persoonlijkeGegevens.Communicatie.EmailPrive,
            };

            // Only the HTTP status decides the result, and the cache is not updated here, so an
            // External read within five minutes can still return the old values.
            var response = await requestProvider.PutAsync<HttpResponseMessage>(EndPoints.GetProfielPutEndpoint(personId), communicatieDto).GetAwaiter();
            return response.IsSuccessStatusCode;
        }

        private void HandleAccountResponse(AccountDto account, PersoonlijkeGegevens persoonlijkeGegevens)
        {
            // A missing account or person leaves Persoon at whatever the new object defaults to.
            if (account?.Persoon != null)
            {
                persoonlijkeGegevens.Persoon = PersoonMapper.ToModel(account.Persoon);
            }
        }

        private void HandleCommunicatieResponse(CommunicatieDto communicatieDto, PersoonlijkeGegevens persoonlijkeGegevens)
        {
            if (communicatieDto != null)
            {
                persoonlijkeGegevens.Communicatie = PersoonMapper.ToModel(communicatieDto);
            }
        }

        /// <summary>
        /// Finds the first cached entry with a matching person id, and yields null before Clone
        /// when the cached list itself is null.
        /// </summary>
        public PersoonlijkeGegevens GetFromCache(int personId)
            => (dataCache.Data.PersoonlijkeGegevens?.FirstOrDefault(item => item.PersoonIdPersoonlijkeGegevens == personId)).Clone();
    }
}
