/*
 * Lets a parent choose a preferred part of day, and a time wish per part of day, for one parents'
 * evening invitation. Initialize casts the parameter to the invitation id and loads that
 * invitation from the provider's cache. It throws when the invitation is not cached. Two lists of
 * item view models are then built from the parts of day for which the parent is available. Each
 * item calls back into OnDagdeelVoorkeurSelected or OnTijdwensSelected. These callbacks write the
 * change through the provider and refresh every item, so the callbacks depend on Initialize having
 * set uitnodiging.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Magister.Api.Enum;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class VoorkeurDagdeelEnTijdwensKiezerViewModel : BaseViewModel
    {
        private ObservableCollection<DagdeelKeuzeViewModel> dagdelenVoorkeurList;
        public ObservableCollection<DagdeelKeuzeViewModel> DagdelenVoorkeurList
        {
            get => dagdelenVoorkeurList;
            set
            {
                if (Equals(DagdelenVoorkeurList, value)) return;
                dagdelenVoorkeurList = value;
                OnPropertyChanged();
            }
        }

        private ObservableCollection<DagdeelTijdwensKeuzeViewModel> dagdelenTijdwensList;
        public ObservableCollection<DagdeelTijdwensKeuzeViewModel> DagdelenTijdwensList
        {
            get => dagdelenTijdwensList;
            set
            {
                if (Equals(DagdelenTijdwensList, value)) return;
                dagdelenTijdwensList = value;
                OnPropertyChanged();
            }
        }

        private readonly IOuderavondenProvider ouderavondenProvider;
        private readonly IUserContextService userContextService;

        private Uitnodiging uitnodiging;
        private bool tijdsWensToestaan;

        /// <summary>
        /// Read from the evening's configuration when the invitation is loaded, so the page can
        /// show or hide the time-wish list.
        /// </summary>
        public bool TijdsWensToestaan
        {
            get => tijdsWensToestaan;
            private set
            {
                if (tijdsWensToestaan == value) return;
                tijdsWensToestaan = value;
                OnPropertyChanged();
            }
        }

        public VoorkeurDagdeelEnTijdwensKiezerViewModel(IOuderavondenProvider ouderavondenProvider, IUserContextService userContextService)
        {
            if (ouderavondenProvider == null) throw new ArgumentNullException();
            if (userContextService == null) throw new ArgumentNullException();
            this.ouderavondenProvider = ouderavondenProvider;
            this.userContextService = userContextService;
        }

        public void OnDagdeelVoorkeurSelected(DagdeelKeuzeViewModel gekozenDagdeel, bool isSelected)
        {
            // Selecting stores the tapped part of day as the preference for this account and
            // evening. Deselecting removes the preference for the whole evening without naming a
            // part of day.
            if (isSelected)
            {
                ouderavondenProvider.SetVoorkeurDagdeel(userContextService.AccountId, uitnodiging.Ouderavond,
                    gekozenDagdeel.dagdeel);
            }
            else
            {
                ouderavondenProvider.RemoveVoorkeurDagdeel(userContextService.AccountId, uitnodiging.Ouderavond);
            }

            // Every item rereads IsVoorkeursDagdeel from the invitation's registration. Items
            // whose state changed as a side effect of the provider call are updated too, not only
            // the tapped one.
            foreach (var dagdeel in DagdelenVoorkeurList)
            {
                var voorkeurDagdeel = uitnodiging.OuderavondInschrijving.GetDagdeelVoorkeur(dagdeel.dagdeel);
                dagdeel.Update(voorkeurDagdeel.IsVoorkeursDagdeel);
            }
        }

        public void OnTijdwensSelected(DagdeelTijdwensKeuzeViewModel gekozenDagdeel, GlobaleTijdwens tijdwens)
        {
            ouderavondenProvider.SetDagdeelTijdwens(userContextService.AccountId, uitnodiging.Ouderavond,
                    gekozenDagdeel.dagdeel, tijdwens);
            // Each item refreshes itself after the provider has stored the new time wish, so the
            // whole list reflects the stored state.
            foreach (var dagdeel in DagdelenTijdwensList)
            {
                dagdeel.Update();
            }
        }

        public override void Initialize(object parameter)
        {
            // The title is set here as fixed text rather than through the resource strings used
            // elsewhere.
            PageTitle = "Voorkeur dagdeel";
            var uitnodigingId = (int)parameter;
            RefreshFromCache(uitnodigingId);
        }

        private void RefreshFromCache(int uitnodigingId)
        {
            var cachedUitnodiging = ouderavondenProvider.GetCachedUitnodiging(userContextService.UuId, uitnodigingId);
            // Without a cached invitation the page cannot be built, so a null result throws
            // instead of leaving uitnodiging unset.
            uitnodiging = cachedUitnodiging ?? throw new ArgumentNullException("DagdelenKiezerViewModel Requires an existing uitnodiging.");
            TijdsWensToestaan = uitnodiging.Ouderavond.OuderavondConfiguratie.TijdsWensToestaan;
            // This filter is evaluated lazily, once for each list below. Both lists therefore hold
            // the same available parts of day, in the same order.
            var dagdelenVoorkeur = uitnodiging.OuderavondInschrijving.DagdeelVoorkeuren
                .Where(d => d.IsOuderBeschikbaar);
            DagdelenVoorkeurList = new ObservableCollection<DagdeelKeuzeViewModel>(dagdelenVoorkeur.Select(VoorkeurKeuzeFromDagdeel));
            DagdelenTijdwensList = new ObservableCollection<DagdeelTijdwensKeuzeViewModel>(dagdelenVoorkeur.Select(TijdwensKeuzeFromDagdeel));
        }

        private DagdeelKeuzeViewModel VoorkeurKeuzeFromDagdeel(DagdeelVoorkeur dagdeelVoorkeur)
        {
            // Each item looks up its part of day on the evening by IdOuderavondDagdeel. It starts
            // from the stored preference flag and reports changes through
            // OnDagdeelVoorkeurSelected.
            return new DagdeelKeuzeViewModel(uitnodiging.Ouderavond.GetDagdeel(dagdeelVoorkeur.IdOuderavondDagdeel), dagdeelVoorkeur.IsVoorkeursDagdeel, true, OnDagdeelVoorkeurSelected);
        }

        private DagdeelTijdwensKeuzeViewModel TijdwensKeuzeFromDagdeel(DagdeelVoorkeur dagdeelVoorkeur)
        {
            // The time-wish item receives the DagdeelVoorkeur and the page's DialogService as well
            // as the callback.
            return new DagdeelTijdwensKeuzeViewModel(uitnodiging.Ouderavond.GetDagdeel(dagdeelVoorkeur.IdOuderavondDagdeel), dagdeelVoorkeur, OnTijdwensSelected, DialogService);
        }
    }
}
