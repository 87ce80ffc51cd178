/*
 * Edits Mobiel, Email and EmailPrive of a model cached by IOuderPersoonlijkeGegevensProvider,
 * using the validation, change detection and save flow of BaseGegevensEditViewModel. Initialize
 * takes a person id and seeds the three values from the cached model. Saving copies them back onto
 * the cached model and sends it for that same person id.
 */
using System;
using Magister.Api.Model;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using System.Threading.Tasks;

namespace Magister.Core.ViewModels
{
    public class OuderGegevensEditViewModel : BaseGegevensEditViewModel, IInitializable
    {
        #region prop/val
        private readonly IOuderPersoonlijkeGegevensProvider persoonlijkeGegevensProvider;

        protected override string OriginId => typeof(OuderGegevensEditViewModel).Name;
        #endregion

        public OuderGegevensEditViewModel(IOuderPersoonlijkeGegevensProvider ouderPersoonlijkeGegevensProvider)
        {
            persoonlijkeGegevensProvider = ouderPersoonlijkeGegevensProvider ?? throw new ArgumentNullException(nameof(ouderPersoonlijkeGegevensProvider));

            PageTitle = ViewResourceStrings.BEWERKEN;
        }

        /// <summary>
        /// zet de persoonlijke gegevens
        /// </summary>
        internal override async Task<ApiErrorResult> PutPersoonlijkeGegevensApiCall()
        {
            // Sends nothing when no model is loaded or no value differs. Unlike the Leerling
            // variant, the update is addressed to the model's own PersoonIdPersoonlijkeGegevens
            // rather than HuidigKindPersoonId.
            return await TryApiCall(async () =>
            {
                if (persoonlijkeGegevens != null && ProfielGegevensBevatWijzigingen())
                {
                    var model = persoonlijkeGegevensProvider.GetFromCache(persoonlijkeGegevens.PersoonIdPersoonlijkeGegevens);

                    model.Communicatie.Email = Email;
                    model.Communicatie.EmailPrive = EmailPrive;
                    model.Communicatie.Mobiel = Mobiel;

                    await persoonlijkeGegevensProvider
                        .UpdateProfielGegegevens(model, persoonlijkeGegevens.PersoonIdPersoonlijkeGegevens)
                        .ConfigureAwait(false);
                }
            }, true);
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
                // Only an int id is acted on; other parameters are ignored. Assigning
                // persoonlijkeGegevens first makes the setters compare against it, so KanOpslaan
                // is false after loading. A cache miss leaves all three values null.
                case int id:
                    {
                        // verkrijg de persoonlijke gegevens van deze persoon
                        persoonlijkeGegevens = persoonlijkeGegevensProvider.GetFromCache(id);

                        Mobiel = persoonlijkeGegevens?.Communicatie.Mobiel;
                        Email = persoonlijkeGegevens?.Communicatie.Email;
                        EmailPrive = persoonlijkeGegevens?.Communicatie.EmailPrive;
                        break;
                    }
            }
        }
    }
}
