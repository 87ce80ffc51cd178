/*
 * Adds the OudersMogenGegevensZien flag to the contact-detail editing of
 * BaseGegevensEditViewModel. Initialize takes a person id, reads the model from the provider cache
 * and seeds the edit fields, so KanOpslaan starts false until something changes. Change detection
 * extends the base comparison with the flag. Saving writes all four values onto the cached model
 * and sends it with UserContextService.HuidigKindPersoonId.
 */
using System;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using DravaRel.Models.Entities.Accounts;
using System.Threading.Tasks;

namespace Magister.Core.ViewModels
{
    public class LeerlingGegevensEditViewModel : BaseGegevensEditViewModel, IInitializable
    {
        #region prop/val
        private readonly ILeerlingenPersoonlijkeGegevensProvider leerlingenPersoonlijkeGegevensProvider;
       
        /// <summary>
        /// Working copy of the model's OudersMogenGegevensZien, compared in
        /// ProfielGegevensBevatWijzigingen.
        /// </summary>
        internal bool oudersMogenMijnGegevensZien;
        protected override string OriginId => typeof(LeerlingGegevensEditViewModel).Name;
        #endregion
        #region properties
        public bool OudersMogenMijnGegevensZien
        {
            get => oudersMogenMijnGegevensZien;
            set
            {
                if (oudersMogenMijnGegevensZien == value) return;

                oudersMogenMijnGegevensZien = value;

                RaisePropertyChanged("OudersMogenMijnGegevensZien");
                // The flag alone can make saving possible, so KanOpslaan is re-announced.
                RaisePropertyChanged(() => KanOpslaan);
            }
        }


        /// <summary>
        /// Actieve gebruiker heeft recht om persoonlijke informatie te wijzigen
        /// </summary>
        public bool HeeftRechtOmOuderAutorisatieTeWijzigenEnIsAchttienJaar => UserContextService.HasPrivilege(PrivilegeName.PersoonlijkeInfo32, AccessType.Edit)
                                                           && persoonlijkeGegevens != null && persoonlijkeGegevens.Persoon.IsAchttienJaar;
        #endregion
        #region functions
        public LeerlingGegevensEditViewModel(ILeerlingenPersoonlijkeGegevensProvider leerlingenPersoonlijkeGegevensProvider)
        {
            PageTitle = ViewResourceStrings.BEWERKEN;

            this.leerlingenPersoonlijkeGegevensProvider = leerlingenPersoonlijkeGegevensProvider ?? throw new ArgumentNullException(nameof(leerlingenPersoonlijkeGegevensProvider));
        }

        /// <summary>
        /// zet de persoonlijke gegevens
        /// </summary>
        internal override async Task<ApiErrorResult> PutPersoonlijkeGegevensApiCall()
        {
            // The update runs inside TryApiCall, whose ApiErrorResult goes back to
            // PutPersoonlijkeGegevens. When no model is loaded or nothing differs, no update is
            // sent.
            return await TryApiCall(async () =>
            {
                if (persoonlijkeGegevens != null && ProfielGegevensBevatWijzigingen())
                {
                    // Fetches the cached model by the loaded model's PersoonIdPersoonlijkeGegevens
                    // and overwrites its four values with the edited ones before sending it.
                    var model = leerlingenPersoonlijkeGegevensProvider.GetFromCache(persoonlijkeGegevens.PersoonIdPersoonlijkeGegevens);
                    model.OudersMogenGegevensZien = OudersMogenMijnGegevensZien;
                    model.Communicatie.EmailPrive = EmailPrive;
                    model.Communicatie.Email = Email;
                    model.Communicatie.Mobiel = Mobiel;

                    // ConfigureAwait(false) lets the lambda finish off the captured context;
                    // nothing after this await in the lambda touches bound properties.
                    await leerlingenPersoonlijkeGegevensProvider
                        .UpdateProfielGegegevens(model, UserContextService.HuidigKindPersoonId)
                        .ConfigureAwait(false);
                }
            }, true);
        }

        /// <summary>
        /// kijkt of de huidige waardes afwijken van het model.
        /// </summary>
        internal override bool ProfielGegevensBevatWijzigingen()
        {
            // Toggling only the flag counts as a change; for example, the same three contact
            // values with the flag changed from false to true make saving possible.
            return base.ProfielGegevensBevatWijzigingen() || (persoonlijkeGegevens != null && !(persoonlijkeGegevens.OudersMogenGegevensZien == OudersMogenMijnGegevensZien));
        }

        public Task InitializeAsync(object parameter)
        {
            return Task.FromResult(0);
        }

        public void Initialize(object parameter)
        {
            // Check wat er gepassed wordt aan parameter
            switch (parameter)
            {
                // Only an int person id is handled. Any other parameter leaves the fields unset,
                // so KanOpslaan stays false.
                case int id:
                    {
                        // verkrijg de persoonlijke gegevens van deze persoon
                        persoonlijkeGegevens = leerlingenPersoonlijkeGegevensProvider.GetFromCache(id);

                        // The model is assigned before the fields so each setter compares against
                        // it; once all four are copied nothing differs and KanOpslaan is false. A
                        // cache miss leaves the flag false and the strings null.
                        OudersMogenMijnGegevensZien = persoonlijkeGegevens?.OudersMogenGegevensZien ?? false;
                        Mobiel = persoonlijkeGegevens?.Communicatie.Mobiel;
                        Email = persoonlijkeGegevens?.Communicatie.Email;
                        EmailPrive = persoonlijkeGegevens?.Communicatie.EmailPrive;

                        // These depend on the loaded model or the user context rather than on a
                        // setter, so they are announced explicitly after loading.
                        RaisePropertyChanged(() => HeeftRechtOmOuderAutorisatieTeWijzigenEnIsAchttienJaar);

                        RaisePropertyChanged(() => HeeftRechtOmMobielTeWijzigen);
                        RaisePropertyChanged(() => HeeftRechtOmEmailPriveTeWijzigen);
                        RaisePropertyChanged(() => HeeftRechtOmEmailTeWijzigen);
                        break;
                    }
            }
        }
        #endregion
    }
}
