using DravaRel.Models.Entities.Accounts;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Magister.Api.Providers
{
    /// <summary>
    /// De provider voor de persoonlijke gegevens het account rechten dat gekoppeld is aan de actieve gebruiker, als ouder.
    /// </summary>
    public class LeerlingenPersoonlijkeGegevensOuderProvider : BasePersoonlijkeGegevensProvider, ILeerlingenPersoonlijkeGegevensOuderProvider
    {
        /// <summary>
        /// Kept alongside the base class so that this provider can make its own address request.
        /// </summary>
        private IRequestProviderActiveUserAccount requestProvider;

        #region Constructors

        /// <summary>
        /// A null requestProvider throws ArgumentNullException without a parameter name.
        /// </summary>
        public LeerlingenPersoonlijkeGegevensOuderProvider(IRequestProviderActiveUserAccount requestProvider, IDataCache dataCache, IMessengerService messengerService)
            : base(requestProvider, dataCache, messengerService)
        {
            this.requestProvider = requestProvider ?? throw new ArgumentNullException();
        }
        #endregion

        #region Methods
        /// <summary> 
        /// Haalt een persoonlijke gegevens object op van een persoon 
        /// -Many calls! 
        /// </summary> 
        /// <param name="personId">Het id van de persoon.</param> 
        /// <returns>Het persoonlijke gegevens object van de persoon.</returns> 
        public override async Task<PersoonlijkeGegevens> ExternalGetPersoonlijkeGegegvensAsync(int personId)
        {
            // This is the parent-account variant: the base data plus the student's address, with
            // no parent-authorisation request. When no address comes back, Adres keeps whatever
            // the base call set.
            var persoonlijkeGegevens = await base.ExternalGetPersoonlijkeGegegvensAsync(personId).ConfigureAwait(false);
            var adresDto = await requestProvider.GetAsync<AdresDto>(EndPoints.GetAdresLeerling(personId));
            if (adresDto != null)
            {
                persoonlijkeGegevens.Adres = PersoonMapper.ToModel(adresDto);
            }

            return persoonlijkeGegevens;
        }

        #endregion
    }
}
