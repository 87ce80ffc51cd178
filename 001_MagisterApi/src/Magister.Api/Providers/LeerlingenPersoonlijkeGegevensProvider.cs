/*
 * Builds a student's personal data by taking the base provider's result and then overwriting the
 * parent-authorization flag and the address with two further requests per person. It also saves an
 * edited profile back through the same active-user request provider. Saving runs in a fixed order:
 * the parent-authorization PUT goes first, and only when it is allowed and the value changed.
 * Next, any field the active account may not edit is reset to the cached copy, and the profile
 * update follows. Only after that update succeeds are the inherited data cache and messenger
 * refreshed.
 */
using DravaRel.Models.Entities.Accounts;
using UserAccount = Magister.Api.Model.UserAccount;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers.Base;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Service.Dto;
using Magister.Api.Service.Interface;
using Magister.Api.Service.Mapper;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using AccessType = DravaRel.Models.Entities.Accounts.AccessType;

namespace Magister.Api.Providers
{
    /// <summary>
    /// De provider voor de persoonlijke gegevens het account rechten dat gekoppeld is aan de actieve gebruiker.
    /// </summary>
    public class LeerlingenPersoonlijkeGegevensProvider : BasePersoonlijkeGegevensProvider, ILeerlingenPersoonlijkeGegevensProvider
    {
        /// <summary>
        /// Supplies the active user account, whose privileges decide which profile fields and which
        /// parent setting may be changed.
        /// </summary>
        private readonly IUserAccountsProvider userAccountsProvider;
        /// <summary>
        /// The same instance is passed to the base class and kept here for the extra authorization
        /// and address requests.
        /// </summary>
        private readonly IRequestProviderActiveUserAccount requestProvider;

        #region Constructors

        /// <summary>
        /// Both checked parameters throw ArgumentNullException with their name when null.
        /// </summary>
        public LeerlingenPersoonlijkeGegevensProvider(IRequestProviderActiveUserAccount requestProvider,
                                                    IUserAccountsProvider userAccountsProvider,
                                                    IDataCache dataCache,
                                                    IMessengerService messengerService) : base(requestProvider,
                                                                                                dataCache,
                                                                                                messengerService)
        {
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.requestProvider = requestProvider ?? throw new ArgumentNullException(nameof(requestProvider));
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
            // The base result comes first, because the later requests only overwrite single
            // properties on it.
            var persoonlijkeGegevens = await base.ExternalGetPersoonlijkeGegegvensAsync(personId).ConfigureAwait(false);
            // If this request returns null, the value from the base object stays in place.
            var ouderAutorisatieDto = await requestProvider.GetAsync<OuderAutorisatieDto>(EndPoints.GetOuderAutorisatie(personId));
            HandleOuderAutorisatie(ouderAutorisatieDto, persoonlijkeGegevens);

            var adresDto = await requestProvider.GetAsync<AdresDto>(EndPoints.GetAdresLeerling(personId));
            HandleAdresResponse(adresDto, persoonlijkeGegevens);

            return persoonlijkeGegevens;
        }

        /// <summary>
        /// A null address response is ignored, so the base address is kept.
        /// </summary>
        private void HandleAdresResponse(AdresDto adresDto, PersoonlijkeGegevens persoonlijkeGegevens)
        {
            if (adresDto is not null)
            {
                persoonlijkeGegevens.Adres = PersoonMapper.ToModel(adresDto);
            }
        }

        /// <summary>
        /// Copies only the flag; a null response leaves the existing value unchanged.
        /// </summary>
        private void HandleOuderAutorisatie(OuderAutorisatieDto ouderAutorisatieDto, PersoonlijkeGegevens persoonlijkeGegevens)
        {
            if (ouderAutorisatieDto is not null)
            {
                persoonlijkeGegevens.OudersMogenGegevensZien = ouderAutorisatieDto.OudersMogenGegevensInzien;
            }
        }

        /// <summary>
        /// Update de profiel gegevens op Magister en de lokale database.
        /// </summary>
        /// <param name="persoonlijkeGegevens"> De persoonlijke gegevens om te updaten.</param>
        public async Task UpdateProfielGegegevens(PersoonlijkeGegevens persoonlijkeGegevens, int personId)
        {
            // A null input returns without any request, cache write or message.
            if (persoonlijkeGegevens is null)
            {
                return;
            }

            // The cached copy is the baseline for detecting a changed parent flag and for
            // restoring fields the user may not edit.
            PersoonlijkeGegevens oldPersoonlijkeGegevens = dataCache.Data.PersoonlijkeGegevens.FirstOrDefault(item => item.PersoonIdPersoonlijkeGegevens == persoonlijkeGegevens.PersoonIdPersoonlijkeGegevens);
            // The PUT is sent only when the person is marked eighteen, the account holds the
            // Updaten privilege and the flag differs from the cache. For example, cached false and
            // new true sends it, while equal values skip the request.
            if (HeeftRechtOmAutorisatieOuderTeWijzigen(persoonlijkeGegevens) && oldPersoonlijkeGegevens.OudersMogenGegevensZien != persoonlijkeGegevens.OudersMogenGegevensZien)
            {
                bool ouderAutorisatieOpgeslagen = await UpdateOuderAutorisatie(persoonlijkeGegevens, personId).ConfigureAwait(false);
                if (!ouderAutorisatieOpgeslagen)
                {
                    // Throwing here stops the method before the profile update, so nothing else is
                    // saved.
                    throw new ProviderException("De gegevens zijn niet bijgewerkt", null, ProviderExceptionSeverity.Warning);
                }
            }

            // The account is read once and used for all three field checks below.
            UserAccount activeUserAccount = userAccountsProvider.GetActiveUserAccount();
            if (!HeeftMobielWijzigRecht(activeUserAccount))
            {
                // A disallowed change is silently undone by copying the cached value back instead
                // of raising an error.
                persoonlijkeGegevens.Communicatie.Mobiel = oldPersoonlijkeGegevens.Communicatie.Mobiel;
            }
            if (!HeeftEmailWijzigRecht(activeUserAccount))
            {
                persoonlijkeGegevens.Communicatie.Email = oldPersoonlijkeGegevens.Communicatie.Email;
            }
            if (!HeeftEmailPriveWijzigRecht(activeUserAccount))
            {
                persoonlijkeGegevens.Communicatie.EmailPrive = oldPersoonlijkeGegevens.Communicatie.EmailPrive;
            }

            // Update de gegevens on Magister
            var persoonlijkeGegevensOpgeslagen = await UpdatePersoonlijkeGegevens(persoonlijkeGegevens, personId).ConfigureAwait(false);

            // On failure the cache is not updated and no message is sent.
            if (!persoonlijkeGegevensOpgeslagen)
            {
                throw new ProviderException("De gegevens zijn niet bijgewerkt", null, ProviderExceptionSeverity.Warning);
            }

            // Update de lokale cache
            dataCache.Data.InsertOrReplacePersoonlijkeGegevens(persoonlijkeGegevens.PersoonIdPersoonlijkeGegevens, persoonlijkeGegevens);
            // This is sent only after both the remote save and the cache write have succeeded.
            messengerService.Send(this, MessageType.Update.ToString(), persoonlijkeGegevens);
        }
  
        private bool HeeftRechtOmAutorisatieOuderTeWijzigen(PersoonlijkeGegevens persoonlijkeGegevens)
        {
            // Both the age flag and the privilege are required; either one false blocks the
            // change.
            return persoonlijkeGegevens.Persoon.IsAchttienJaar && userAccountsProvider.GetActiveUserAccount().HasPrivilege(PrivilegeName.OverZevenZienGegevensNietAanOuders, AccessType.Updaten);
        }

        /// <summary>
        /// De autorisatie van een ouder voor het inzien van het profiel van een persoon.
        /// </summary>
        /// <param name="persoonlijkeGegevens">Het persoonlijke gegevens object met de bijgewerkte data.</param>
        /// <param name="personId">Het id van de persoon.</param>
        /// <returns>True als de gegevens succesvol zijn geupdate.</returns>
        private async Task<bool> UpdateOuderAutorisatie(PersoonlijkeGegevens persoonlijkeGegevens, int personId)
        {
            // The request body carries only the new flag value.
            var ouderAutorisatieDto = new OuderAutorisatieDto { OudersMogenGegevensInzien = persoonlijkeGegevens.OudersMogenGegevensZien };

            var response = await requestProvider.PutAsync<System.Net.Http.HttpResponseMessage>(EndPoints.PutOuderAutorisatie(personId), ouderAutorisatieDto);
            // Success means a 2xx status code; any other status makes the caller throw a warning.
            var succeedStatusCode = response.IsSuccessStatusCode;
            return succeedStatusCode;
        }
        #endregion
    }
}
