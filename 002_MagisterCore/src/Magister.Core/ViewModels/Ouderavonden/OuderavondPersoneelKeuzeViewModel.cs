/*
 * Loads a cached invitation for one pupil and builds grouped staff-choice view models from it. The
 * user can toggle each choice and switch a selected one between single and double length, and
 * every change goes straight to the provider under the current account. Initialize must run first:
 * it sets the pupil id, name and limits, and fills `uitnodiging`, which the counters, commands and
 * hint all read. The counters are computed from the invitation's registration, so after each
 * change UpdateUIProperties re-raises every derived property to refresh the bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Extension;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;
using Magister.Core.Resource;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class OuderavondPersoneelKeuzeViewModel : BaseViewModel
    {

        /// <summary>
        /// These strings are both the action-sheet button captions and the switch labels in
        /// SelectEnkeleOfDubbeleAfspraak, so editing one text changes both uses together.
        /// </summary>
        const string ENKELE_AFSPRAAK = "Enkel gesprek";
        const string DUBBELE_AFSPRAAK = "Dubbel gesprek (2x)";

        IUserContextService userContextService;
        IOuderavondenProvider ouderavondProvider;

        private DateTime lastSynchronized;

        /// <summary>
        /// DULICATES
        /// </summary>
        public DateTime LastSynchronized
        {
            get { return lastSynchronized; }
            private set
            {
                if (DateTime.Equals(lastSynchronized, value)) return;

                SetProperty(ref lastSynchronized, value, nameof(LastSynchronized));
                // LastSynchronizedDisplay is computed from this value and raises nothing itself,
                // so it must be notified whenever this value changes.
                RaisePropertyChanged(() => LastSynchronizedDisplay);
                OnPropertyChanged(nameof(this.LastSynchronizedDisplay));
            }
        }

        public string LastSynchronizedDisplay
        {
            get { return CalendarHelper.FormatLastSynchronized(LastSynchronized); }
        }

        private List<PersoneelKindViewModel> personeelKeuze;
        public List<PersoneelKindViewModel> PersoneelKeuze
        {
            get { return personeelKeuze; }
            set
            {
                if (object.Equals(this.PersoneelKeuze, value)) return;
                personeelKeuze = value;
                OnPropertyChanged(nameof(this.PersoneelKeuze));
            }
        }

        private MagisterObservableCollection<PersoneelKeuzeGroupObservableCollection> personeelkeuzes;
        public MagisterObservableCollection<PersoneelKeuzeGroupObservableCollection> Personeelkeuzes
        {
            get { return personeelkeuzes; }
            set
            {
                if (object.Equals(this.Personeelkeuzes, value)) return;
                personeelkeuzes = value;
                OnPropertyChanged(nameof(this.Personeelkeuzes));
            }
        }


        private string kindNaam;
        private int maxAantalGesprekkenPerKind;
        private int maxAantalGesprekkenPerOuderAvond;
        private int idPersoonLeerling;

        /// <summary>
        /// Both counts read the registration of the cached invitation and evaluate to 0 while
        /// `uitnodiging` is still null, that is, before Initialize.
        /// </summary>
        public int AantalGesprekkenHuidigKind => uitnodiging?.OuderavondInschrijving.AantalGesprekkenKind(idPersoonLeerling) ?? 0;
        public int AantalGesprekkenTotaal => uitnodiging?.OuderavondInschrijving.AantalGesprekkenTotaal ?? 0;


        /// <summary>
        /// Both limits must still have room. For example, with maxima 3 per pupil and 5 per
        /// evening, counts of 2 and 4 allow a selection. Counts of 3 and 4 block it, because 3 &lt;
        /// 3 fails.
        /// </summary>
        public bool CanSelectGesprek => AantalGesprekkenHuidigKind < maxAantalGesprekkenPerKind && AantalGesprekkenTotaal < maxAantalGesprekkenPerOuderAvond;
        /// <summary>
        /// Produces text such as "Anna: 2 (MAX. 3)" from the stored name, the current count and the
        /// per-pupil limit.
        /// </summary>
        public string KindMaxSelectie => $"{kindNaam}: {AantalGesprekkenHuidigKind} (MAX. {maxAantalGesprekkenPerKind})";
        public string OuderTotaalMaxSelectie => $"TOTAAL: {AantalGesprekkenTotaal} (MAX. {maxAantalGesprekkenPerOuderAvond})";


        public Command<PersoneelKindViewModel> optionsCommand;
        /// <summary>
        /// Created lazily on first access. The command always clears the double-length hint for the
        /// account first. It shows the action sheet only for a selected choice that is already
        /// double (offering single) or that may become double. Otherwise, if the choice has
        /// options, an alert explains that the maximum has been reached.
        /// </summary>
        public Command<PersoneelKindViewModel> OptionsCommand =>
            optionsCommand ?? (optionsCommand = new Command<PersoneelKindViewModel>(async vm =>
            {
                ouderavondProvider.RemoveDubbeleDuurHint(userContextService.AccountId);

                if (CanShowEnkeleAfspraakOption(vm) || CanShowDubbeleAfspraakOption(vm))
                {
                    // The current double flag decides which single button is offered. Even when
                    // the sheet yields no change, the choice is written to the provider again and
                    // the UI is refreshed.
                    var isDubbeleAfspraak = await SelectEnkeleOfDubbeleAfspraak(vm.IsDubbeleDuur);

                    vm.IsDubbeleDuur = isDubbeleAfspraak;
                    UpdateOrRemovePersoneelKeuze(vm);
                    UpdateUIProperties();
                }
                else if (vm.HeeftOpties)
                {
                    await DialogService.ShowAlertAsync("Dubbel gesprek",
                         "Selecteren van een dubbel gesprek is niet meer mogelijk omdat het maximum aantal gesprekken is bereikt. ");
                }
            }));

        public Command<PersoneelKindViewModel> selectedCommand;

        /// <summary>
        /// Deselecting is always allowed and resets the choice to single length. Selecting is
        /// allowed only while CanSelectGesprek holds, and a new selection starts as single. The UI
        /// is refreshed in every case, even when nothing changed.
        /// </summary>
        public Command<PersoneelKindViewModel> SelectedCommand => selectedCommand ?? (selectedCommand = new Command<PersoneelKindViewModel>((vm) =>
        {
            if (vm.IsSelected)
            {
                vm.IsSelected = false;
                vm.IsDubbeleDuur = false;

                UpdateOrRemovePersoneelKeuze(vm);
            }
            else if (CanSelectGesprek)
            {
                vm.IsSelected = true;
                vm.IsDubbeleDuur = false;

                UpdateOrRemovePersoneelKeuze(vm);
            }
            UpdateUIProperties();
        }));

        public string HintMessage => HintVisible ? ViewModelResourceStrings.OUDERAVOND_HINT_DUBBELE_DUUR_OPTIE : string.Empty;

        public bool HintVisible
        {
            get
            {
                // The lifted comparison yields false when `uitnodiging` or its choice list is
                // null. The hint shows only when the invitation list is loaded, at least one
                // choice exists, the list's hint flag is set and the configuration allows double
                // length.
                return Uitnodigingen != null && uitnodiging?.OuderavondInschrijving.Personeelkeuzes?.Count > 0
                       ? Uitnodigingen.ShowDubbeleDuurHint && uitnodiging.Ouderavond.OuderavondConfiguratie.DubbeleDuurToestaan
                       : false;
            }
        }

        private Command hintVisibilityCommand;
        public Command HintVisibilityCommand => hintVisibilityCommand ?? (hintVisibilityCommand = new Command(() =>
        {
            ouderavondProvider.RemoveDubbeleDuurHint(userContextService.AccountId);
            RaisePropertyChanged(() => HintVisible);
        }));

        private bool CanShowEnkeleAfspraakOption(PersoneelKindViewModel vm)
        {
            return vm.IsSelected && vm.IsDubbeleDuur;
        }

        private bool CanShowDubbeleAfspraakOption(PersoneelKindViewModel vm)
        {
            // Requires at least one free slot under each limit. For example, with a maximum of 3
            // per pupil and 2 used, 3 - 2 = 1 passes, while 3 used gives 0 and fails.
            return vm.IsSelected
                && vm.IsDubbeleDuur == false
                && uitnodiging.Ouderavond.OuderavondConfiguratie.DubbeleDuurToestaan
                && (maxAantalGesprekkenPerKind - AantalGesprekkenHuidigKind) >= 1
                && ((maxAantalGesprekkenPerOuderAvond - AantalGesprekkenTotaal) >= 1);
        }

        /// <summary>
        /// A selected choice is sent as an update and a deselected one as a removal, both
        /// immediately and keyed by account and invitation id.
        /// </summary>
        private void UpdateOrRemovePersoneelKeuze(PersoneelKindViewModel vm)
        {
            if (vm.IsSelected)
            {
                ouderavondProvider.UpdatePersoneelkeuze(userContextService.AccountId, uitnodiging.Id, vm.PersoneelKeuze);
            }
            else
            {
                ouderavondProvider.RemovePersoneelkeuze(userContextService.AccountId, uitnodiging.Id, vm.PersoneelKeuze);
            }
        }

        #region Indicator Button
        private Uitnodigingen uitnodigingen;
        /// <summary>
        /// HintVisible and HintMessage both read this object, so they are notified together with
        /// it.
        /// </summary>
        internal Uitnodigingen Uitnodigingen
        {
            get { return uitnodigingen; }
            private set
            {
                if (object.Equals(this.uitnodigingen, value)) return;

                uitnodigingen = value;

                OnPropertyChanged(nameof(this.HintVisible));
                OnPropertyChanged(nameof(this.HintMessage));
                OnPropertyChanged(nameof(this.Uitnodigingen));
            }
        }

        #endregion
        /// <summary>
        /// Set only by InitializeUitnodiging and shared by the counters, the commands, the hint and
        /// CanShowDubbeleAfspraakOption.
        /// </summary>
        internal Uitnodiging uitnodiging;

        public override string ToString()
        {
            return $"[OuderavondPersoneelKeuzeViewModel: PersoneelKeuze={PersoneelKeuze}, KindMaxSelectie={KindMaxSelectie}, OuderTotaalMaxSelectie={OuderTotaalMaxSelectie}, SelectedCommand={SelectedCommand}]";
        }

        public OuderavondPersoneelKeuzeViewModel(IUserContextService userContextService,
                                                IOuderavondenProvider ouderavondProvider)
        {
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(IUserContextService));
            this.ouderavondProvider = ouderavondProvider ?? throw new ArgumentNullException(nameof(IOuderavondenProvider));
            Personeelkeuzes = new MagisterObservableCollection<PersoneelKeuzeGroupObservableCollection>();
        }

        public override void Initialize(object parameter)
        {
            // The parameter must be a boxed (int, int, string) tuple in exactly this order. A null
            // or any other type fails at this cast.
            var (uitnodigingid,  idPersoonLeerling, kindNaam) = ((int uitnodigingid, int idPersoonLeerling,string kindNaam)) parameter;

            PageTitle = kindNaam;
            LogTitle = "Ouderavond Personeelkeuze";

            this.kindNaam = kindNaam;
            this.idPersoonLeerling = idPersoonLeerling;
            // Must come after the pupil id is stored, because PopulateViewModel filters on it and
            // UpdateUIProperties reads the name and limits.
            InitializeUitnodiging(uitnodigingid);
        }

        private void InitializeUitnodiging(int uitnodigingId)
        {
            uitnodiging = ouderavondProvider.GetCachedUitnodiging(userContextService.AccountId, uitnodigingId);

            // The limits are read once here. The per-pupil maximum comes from the evening
            // configuration, the overall maximum from the invitation itself.
            LastSynchronized = uitnodiging.LastPersoneelkeuzesSync;
            maxAantalGesprekkenPerKind = uitnodiging.Ouderavond.OuderavondConfiguratie.MaximaalAantalGesprekKindPerOuder;
            maxAantalGesprekkenPerOuderAvond = uitnodiging.MaximaalAantalGesprekkenPerOuder;

            // The `?.` passes null for the existing choices when the invitation has no
            // registration.
            PopulateViewModel(uitnodiging.MogelijkePersoneelkeuzes, uitnodiging.OuderavondInschrijving?.Personeelkeuzes, uitnodiging.Ouderavond.GespreksVerzoeken);
            Uitnodigingen = ouderavondProvider.GetCachedUitnodigingen(userContextService.AccountId);
        }

        private void PopulateViewModel(List<OuderavondPersoneel> ouderavondPersoneel, List<Personeelkeuze> gemaaktePersoneelKeuzes, List<OuderavondGespreksverzoek> gespreksVerzoeken)
        {

            // Keeps only the staff entries for this pupil and wraps each one with the
            // double-allowed flag, the existing choices and the conversation requests. The results
            // are grouped by choice type, the groups are ordered by that key, and each group
            // becomes one observable group.
            var personeelKeuzeGroupList = ouderavondPersoneel
                                             .Where(p => p.IdPersoonLeerling == idPersoonLeerling)
                                             .Select(p => new PersoneelKindViewModel(p, uitnodiging.Ouderavond.OuderavondConfiguratie.DubbeleDuurToestaan, gemaaktePersoneelKeuzes, gespreksVerzoeken))
                                             .GroupBy(vm => vm.PersoneelKeuzeType)
                                             .OrderBy(grouping => grouping.Key)
                                             .Select(list => new PersoneelKeuzeGroupObservableCollection(list))
                                             .ToList();

            // A new instance is assigned instead of clearing the old one, so the setter's equality
            // check passes and raises a change for the new collection.
            Personeelkeuzes = new MagisterObservableCollection<PersoneelKeuzeGroupObservableCollection>();
            foreach (var item in personeelKeuzeGroupList)
            {
                Personeelkeuzes.Add(item);
            }

            UpdateUIProperties();
        }

        private async Task<bool> SelectEnkeleOfDubbeleAfspraak(bool isDubbeleAfspraak)
        {
            string[] actionButtons;

            if (isDubbeleAfspraak)
                actionButtons = new[] { ENKELE_AFSPRAAK };
            else
                actionButtons = new[] { DUBBELE_AFSPRAAK };


            string action = await DialogService.ShowActionSheet(actionButtons, null);

            // Any result other than the two captions, such as no button being chosen, keeps the
            // current value.
            switch (action)
            {
                case ENKELE_AFSPRAAK:
                    return false;

                case DUBBELE_AFSPRAAK:
                    return true;

                default:
                    return isDubbeleAfspraak;
            }
        }

        private void UpdateUIProperties()
        {
            // All of these properties are computed, and none of them raise change notifications on
            // their own.
            RaisePropertyChanged(() => CanSelectGesprek);
            RaisePropertyChanged(() => KindMaxSelectie);
            RaisePropertyChanged(() => OuderTotaalMaxSelectie);
            RaisePropertyChanged(() => AantalGesprekkenHuidigKind);
            RaisePropertyChanged(() => AantalGesprekkenTotaal);
            RaisePropertyChanged(() => LastSynchronizedDisplay);
            RaisePropertyChanged(() => HintMessage);
            RaisePropertyChanged(() => HintVisible);
        }
    }
}
