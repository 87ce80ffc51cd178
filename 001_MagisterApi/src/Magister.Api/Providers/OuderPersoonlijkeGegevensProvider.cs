/*
 * Adds parent-specific behaviour to the shared personal-data provider. Fetching takes the base
 * record and replaces its address with the first item from a separate parent address endpoint.
 * Updating copies cached values back into communication fields the active account may not change.
 * It then saves through the base class and, only on success, refreshes the cache and broadcasts an
 * Update message.
 */
namespace Magister.Api.Providers
{
    using Base;
    using Interface;
    using Interfaces;
    using Model;
    using Service.Interface;
    using Service.Mapper;
    using Service.Response;
    using System;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    public class OuderPersoonlijkeGegevensProvider : BasePersoonlijkeGegevensProvider, IOuderPersoonlijkeGegevensProvider
    {
        /// <summary>
        /// The same instance goes to the base constructor; it is kept here to call the parent
        /// address endpoint.
        /// </summary>
        private readonly IRequestProviderActiveUserAccount requestProvider;
        private readonly IUserAccountsProvider userAccountsProvider;

        public OuderPersoonlijkeGegevensProvider(IRequestProviderActiveUserAccount requestProvider, IUserAccountsProvider userAccountsProvider, IDataCache dataCache, IMessengerService messengerService) : base(requestProvider, dataCache, messengerService)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
        }

        public override async Task<PersoonlijkeGegevens> ExternalGetPersoonlijkeGegegvensAsync(int personId)
        {
            // The base record is loaded first, so an empty or missing address response leaves its
            // Adres unchanged.
            var persoonlijkeGegevens = await base.ExternalGetPersoonlijkeGegegvensAsync(personId).ConfigureAwait(false);

            var response = await requestProvider.GetAsync<AdressenResponse>(EndPoints.GetAdresOuder(personId));
            var adresOuderDto = response.Items?.FirstOrDefault();

            if (adresOuderDto != null)
            {
                // The requested id is set on the DTO before ToModel, so the mapped address carries
                // this person's id.
                adresOuderDto.PersonId = personId;
                persoonlijkeGegevens.Adres = adresOuderDto.ToModel();
            }

            return persoonlijkeGegevens;
        }

        public async Task UpdateProfielGegegevens(PersoonlijkeGegevens persoonlijkeGegevens, int personId)
        {
            // A null record returns quietly, with no save, cache change or message.
            if (persoonlijkeGegevens == null)
            {
                return;
            }
            // The cached record with the same id supplies the values to put back for fields that
            // may not be changed.
            var oudePersoonlijkeGegevens = dataCache.Data.PersoonlijkeGegevens.FirstOrDefault(item => item.PersoonIdPersoonlijkeGegevens == persoonlijkeGegevens.PersoonIdPersoonlijkeGegevens);

            var userAccount = userAccountsProvider.GetActiveUserAccount();

            // When a check fails, the incoming value is replaced by the cached one, so the save
            // sends the old value.
            if (!HeeftMobielWijzigRecht(userAccount))
            {
                persoonlijkeGegevens.Communicatie.Mobiel = oudePersoonlijkeGegevens.Communicatie.Mobiel;
            }

            if (!HeeftEmailWijzigRecht(userAccount))
            {
                persoonlijkeGegevens.Communicatie.Email = oudePersoonlijkeGegevens.Communicatie.Email;
            }

            if (!HeeftEmailPriveWijzigRecht(userAccount))
            {
                persoonlijkeGegevens.Communicatie.EmailPrive = oudePersoonlijkeGegevens.Communicatie.EmailPrive;
            }

            // A false result becomes a warning ProviderException, and the cache update and message
            // below are skipped.
            if(!await base.UpdatePersoonlijkeGegevens(persoonlijkeGegevens, personId).ConfigureAwait(false))
            {
                throw new ProviderException("De gegevens zijn niet bijgewerkt", null, ProviderExceptionSeverity.Warning);
            }

            dataCache.Data.InsertOrReplacePersoonlijkeGegevens(persoonlijkeGegevens.PersoonIdPersoonlijkeGegevens, persoonlijkeGegevens);
            messengerService.Send<OuderPersoonlijkeGegevensProvider, PersoonlijkeGegevens>(this, Api.Enum.MessageType.Update.ToString(), persoonlijkeGegevens);
        }
    }
}
