/*
 * Shows the rules and the conversation requests of one parent-evening invitation that is already
 * in the cache. Initialize looks up the invitation by id, takes its configuration, and loads the
 * cached child accounts. It then raises change notifications for the three computed properties.
 * Informatie turns the configuration into display lines and leaves out any option that is switched
 * off. Verzoeken formats each conversation request by matching it against the invitation's
 * possible staff choices and the child list. Until Initialize has run, every getter returns an
 * empty string or an empty list.
 */
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers.Interfaces;
using Magister.Core.ViewModels.Base;
using Magister.Core.Interfaces;
using System;
using System.Linq;
using Magister.Core.Resource;
using System.Collections.Generic;
using Magister.Api.Model;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class OuderavondBelangrijkeInformatieViewModel : BaseViewModel
    {
        private readonly IOuderavondenProvider ouderavondenProvider;
        private readonly IUserContextService userContextService;
        private readonly IUserAccountsProvider userAccountsProvider;
        #region Private values
        /// <summary>
        /// These fields are filled only by Initialize, so the getters check for null before they
        /// use them.
        /// </summary>
        Uitnodiging uitnodiging;
        OuderavondConfiguratie config;
        List<UserAccount> kinderen;
        #endregion
        #region View Strings
        public string InformatieHeading => ViewModelResourceStrings.OUDERAVOND_BELANGRIJKE_INFORMATIE_HEADING;
        public string GespreksverzoekenHeading
        {
            get
            {
                // The heading is empty when there are no requests, so an empty request list gets
                // no title above it.
                if (uitnodiging != null && uitnodiging.Ouderavond.GespreksVerzoeken.Any())
                    return ViewModelResourceStrings.OUDERAVOND_BELANGRIJKE_INFORMATIE_GESPREKSVERZOEKEN;
                return string.Empty;
            }
        }

        public List<string> Informatie
        {
            get
            {
                // The three numeric lines are always included. Each switched-off flag gives an
                // empty string, and the Where filter drops it. For example, if only
                // DubbeleDuurToestaan is true, the list has four lines.
                if (config != null)
                    return new List<string>
                    {
                        string.Format(ViewModelResourceStrings.OUDERAVOND_BELANGRIJKE_INFORMATIE_GESPREKSDUUR, config.Gespreksduur),
                        string.Format(ViewModelResourceStrings.OUDERAVOND_BELANGRIJKE_INFORMATIE_MAX_GESPREKKEN_TOTAAL, config.MaximaalAantalGesprekPersoneelPerOuder),
                        string.Format(ViewModelResourceStrings.OUDERAVOND_BELANGRIJKE_INFORMATIE_MAX_KIND_GESPREKKEN_TOTAAL, config.MaximaalAantalGesprekKindPerOuder),
                        config.DubbeleDuurToestaan ? ViewModelResourceStrings.OUDERAVOND_BELANGRIJKE_INFORMATIE_DUBBELE_AFSPRAAK_MOGELIJK : string.Empty,
                        config.DagdeelVoorkeurToestaan ? ViewModelResourceStrings.OUDERAVOND_BELANGRIJKE_INFORMATIE_VOORKEUR_DAGDEEL_MOGELIJK : string.Empty,
                        config.TijdsWensToestaan ? ViewModelResourceStrings.OUDERAVOND_BELANGRIJKE_INFORMATIE_TIJDWENS_MOGELIJK : string.Empty
                    }.Where(s => !string.IsNullOrEmpty(s)).ToList();
                else return new List<string>();
            }
        }

        public List<string> Verzoeken
        {
            get
            {
                // FormatGespreksverzoek returns null for a request that has no matching staff
                // choice, and such entries are dropped here.
                if (uitnodiging != null)
                    return uitnodiging.Ouderavond.GespreksVerzoeken.Select(FormatGespreksverzoek).Where(v => v != null).ToList();
                else return new List<string>();
            }
        }

        public string FormatGespreksverzoek(OuderavondGespreksverzoek verzoek)
        {
            // Finds the first possible staff choice that Is reports as matching this request. If
            // none matches, the request is not shown.
            var item = uitnodiging.MogelijkePersoneelkeuzes.FirstOrDefault(p => p.Is(verzoek));
            if (item == null)
                return null;
            // First throws InvalidOperationException when no cached child has the pupil id of the
            // request. Every shown request's pupil must therefore be among the cached children.
            var kind = kinderen.First(k => k.Kind.PersoonId == verzoek.IdPersoonLeerling);
            // For example, this gives "teacher name, subject (child subtitle)".
            return verzoek.Medewerker.Naam + ", " + item.VakOmschrijving + " (" + kind.SubTitle + ")";
        }

        #endregion
        #region Constructors
        public OuderavondBelangrijkeInformatieViewModel(IOuderavondenProvider ouderavondenProvider, IUserContextService userContextService, IUserAccountsProvider userAccountsProvider)
        {
            // Each dependency is required; a null argument throws straight away.
            this.ouderavondenProvider = ouderavondenProvider ?? throw new ArgumentNullException(nameof(IOuderavondenProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(IUserContextService));
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(IUserAccountsProvider));
        }
        #endregion
        #region Life cycle

        public override void Initialize(object parameter)
        {
            PageTitle = "Informatie";

            // The parameter must be a boxed int (the invitation id); any other type throws
            // InvalidCastException.
            var uitnodigingId = (int)parameter;
            var vm = ouderavondenProvider.GetCachedUitnodiging(userContextService.UuId, uitnodigingId);
            // The invitation must already be in the cache; if it is missing, initialisation stops
            // with an exception.
            this.uitnodiging = vm ?? throw new ArgumentNullException("OuderavondBelangrijkeInformatieViewModel Requires an existing uitnodiging.");
            this.config = uitnodiging.Ouderavond.OuderavondConfiguratie;
            this.kinderen = userAccountsProvider.GetKinderenFromCache(userContextService.TenantId, userContextService.UuId).ToList();
            // These notifications come only after all three fields are set, because each getter
            // reads them.
            RaisePropertyChanged(() => Verzoeken);
            RaisePropertyChanged(() => Informatie);
            RaisePropertyChanged(() => GespreksverzoekenHeading);
        }
        #endregion
    }
}
