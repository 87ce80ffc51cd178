/*
 * Drives the page where a parent marks which day parts of a parent evening they can attend.
 * Initialize takes an invitation id, loads that invitation from the provider's cache and builds
 * one checkbox row per day part, each seeded with the stored availability. When a row is toggled,
 * the requested value is sent to the provider. The availability is then read back from the
 * invitation's registration and pushed into the row, so the row shows what the registration holds
 * rather than what was tapped.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Magister.Api;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Model;
using Magister.Api.Model.Ouderavonden;
using Magister.Core.Extension;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class DagdelenKiezerViewModel : BaseViewModel
    {
        private readonly IOuderavondenProvider ouderavondenProvider;
        private readonly IUserContextService userContextService;

        /// <summary>
        /// Set only in RefreshFromCache, before any row exists, so the row callback always finds it
        /// assigned.
        /// </summary>
        private Uitnodiging uitnodiging;

        private ObservableCollection<DagdeelKeuzeViewModel> dagdelen;

        public ObservableCollection<DagdeelKeuzeViewModel> Dagdelen
        {
            get { return dagdelen; }
            set
            {
                // ObservableCollection keeps reference equality, so every newly built collection
                // replaces the old one and notifies.
                if (Equals(Dagdelen, value)) { return; }
                dagdelen = value;
                OnPropertyChanged();
            }
        }

        public DagdelenKiezerViewModel(IOuderavondenProvider ouderavondenProvider, IUserContextService userContextService)
        {
            this.ouderavondenProvider = ouderavondenProvider ?? throw new ArgumentNullException(nameof(ouderavondenProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
        }

        public override void Initialize(object parameter)
        {
            PageTitle = ViewModelResourceStrings.OUDERAVOND_DAGDELEN_BESCHIKBAARHEID_TITLE;
            // Unboxing cast: a null or non-int parameter throws here.
            var uitnodigingId = (int) parameter;

            RefreshFromCache(uitnodigingId);
        }

        public void OnDagdeelSelected(DagdeelKeuzeViewModel gekozenDagdeel, bool isSelected)
        {
            // The read-back below uses the invitation held by this view model, so the row shows
            // whatever the registration holds once this call returns.
            this.ouderavondenProvider.SetDagdeelBeschikbaar(userContextService.AccountId, uitnodiging.Ouderavond, gekozenDagdeel.dagdeel, isSelected);
            bool isBeschikbaar = uitnodiging
                .OuderavondInschrijving.GetDagdeelVoorkeur(gekozenDagdeel.dagdeel)
                .IsOuderBeschikbaar;
            gekozenDagdeel.Update(isBeschikbaar);
        }

        private void RefreshFromCache(int uitnodigingId)
        {
            Uitnodiging uitnodiging = ouderavondenProvider.GetCachedUitnodiging(userContextService.UuId, uitnodigingId);
            // If the invitation is not in the cache, initialization stops with an exception and no
            // rows are built.
            this.uitnodiging = uitnodiging ?? throw new ArgumentNullException("DagdelenKiezerViewModel Requires an existing uitnodiging.");

            this.Dagdelen = new ObservableCollection<DagdeelKeuzeViewModel>(this.uitnodiging.Ouderavond.DagDelen
                .Select(FromDagdeel));
        }

        private DagdeelKeuzeViewModel FromDagdeel(Dagdeel dagdeel)
        {
            // Every row gets a visible checkbox and shares OnDagdeelSelected as its callback. Its
            // initial selection is the registration's IsOuderBeschikbaar for that day part.
            return new DagdeelKeuzeViewModel(dagdeel, this.uitnodiging
                .OuderavondInschrijving.GetDagdeelVoorkeur(dagdeel).IsOuderBeschikbaar, true, this.OnDagdeelSelected);
        }
    }
}
