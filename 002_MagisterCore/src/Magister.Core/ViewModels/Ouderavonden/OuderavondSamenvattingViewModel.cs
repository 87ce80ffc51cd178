/*
 * Builds a read-only summary of one invitation: the day parts the parent is available for, the
 * label of the preferred day part, and for each child the list of chosen staff conversations.
 * Initialize takes the invitation, clears both collections and then refills them. Children are
 * resolved from the user accounts of the current person and school host, and only when the
 * invitation offers possible staff choices.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Magister.Api.Model;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Extension;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using System.Collections.Specialized;
using Magister.Core.Resource;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class OuderavondSamenvattingViewModel : BaseViewModel
    {
        private IUserAccountsProvider userAccountsProvider;
        private IUserContextService userContextService;

        public MagisterObservableCollection<GekozenBeschikbaarheidViewModel> Dagdelen { get; } =
                    new MagisterObservableCollection<GekozenBeschikbaarheidViewModel>();

        public MagisterObservableCollection<GesprekkenPerKindViewmodel> KindGesprekken { get; } = new MagisterObservableCollection<GesprekkenPerKindViewmodel>();

        /// <summary>
        /// A public field, so assigning it raises no notification. VoorkeurDagTijd reads it.
        /// </summary>
        public GekozenBeschikbaarheidViewModel voorkeursDagdeel;
        private string voorkeurDagTijd;
        private string geenVoorkeurDagdeek = ViewModelResourceStrings.OUDERAVOND_GEEN_VOORKEUR_DAGDEEL;
        private Uitnodiging uitnodiging;

        public OuderavondSamenvattingViewModel(IUserAccountsProvider userAccountsProvider, IUserContextService userContextService)
        {

            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
        }

        public string VoorkeurDagTijd
        {
            // The getter ignores the backing field and returns the preferred day part's text, or
            // the fallback text when there is none. The setter only serves to raise the change
            // notification.
            get => string.IsNullOrEmpty(voorkeursDagdeel?.DagTijd) ? geenVoorkeurDagdeek : voorkeursDagdeel?.DagTijd;
            set
            {
                if (string.Equals(voorkeurDagTijd, value, StringComparison.Ordinal))
                    return;

                SetProperty(ref voorkeurDagTijd, value, nameof(VoorkeurDagTijd));
            }
        }

        Uitnodiging Uitnodiging
        {
            get => uitnodiging;
            set
            {
                if (object.Equals(uitnodiging, value)) return;
                uitnodiging = value;

                OnPropertyChanged(nameof(this.Uitnodiging));
            }
        }

        public override void Initialize(object parameter)
        {
            // Any parameter that is not an Uitnodiging, including null, throws here.
            Uitnodiging = parameter as Uitnodiging ?? throw new ArgumentNullException(nameof(parameter));

            // This query is deferred, so each of the two enumerations below filters again and
            // builds its own view models.
            var voorkeuren = Uitnodiging.OuderavondInschrijving.DagdeelVoorkeuren
                            .Where(d => d.IsOuderBeschikbaar);

            Dagdelen.Clear();
            KindGesprekken.Clear();

            // view heeft een bug wanneer je "reset" van 2 -> 3 kindgesprekken
            // items worden dubbel getoond
            // daarom eerst alle items clearen (done) en dan items toevoegen
            Dagdelen.AddRange(voorkeuren?.Select(dagdeel => new GekozenBeschikbaarheidViewModel(dagdeel))
                                        , NotifyCollectionChangedAction.Add);

            // Takes the first available day part marked as preferred. It is null when none is
            // marked, which makes VoorkeurDagTijd show the fallback.
            voorkeursDagdeel = voorkeuren
                            .Where(dd => dd.IsVoorkeursDagdeel)
                            .Select(dagdeel => new GekozenBeschikbaarheidViewModel(dagdeel)).FirstOrDefault();

            // Assigned after voorkeursDagdeel is set, so the notification it raises makes the view
            // read the new day part through the getter.
            VoorkeurDagTijd = voorkeursDagdeel?.DagTijd;

            // With no possible staff choices, KindGesprekken stays empty after the clear above.
            if (Uitnodiging.MogelijkePersoneelkeuzes != null && Uitnodiging.MogelijkePersoneelkeuzes.Count > 0)
            {
                var kinderen = userAccountsProvider.GetUserAccounts(userContextService.MijnPersoonId, userContextService.SchoolHost);
                var gesprekkenPerKind = Uitnodiging.GetOuderavondKinderen(kinderen)
                        .Select(kind => new GesprekkenPerKindViewmodel(kind, Uitnodiging)).ToList();

                KindGesprekken.AddRange(gesprekkenPerKind, NotifyCollectionChangedAction.Add);
            }
        }

        public class GekozenBeschikbaarheidViewModel
        {
            public string DagTijd { get; private set; }
            public string GlobaleTijdwens { get; private set; }

            public GekozenBeschikbaarheidViewModel(DagdeelVoorkeur dagdeelVoorkeur)
            {
                // Both moments are converted to local time. DagTijd then reads as the day name in
                // the default thread culture, day-month, and the start and end times, for example
                // "... / 19:00 - 19:30".
                var beginMoment = dagdeelVoorkeur.Beginmoment.ToLocalTime();
                var eindMoment = dagdeelVoorkeur.Eindmoment.ToLocalTime();

                // Becomes an empty string for UNDEFINED, and otherwise takes the formatted value.
                GlobaleTijdwens = dagdeelVoorkeur.GlobaleTijdwens != Magister.Api.Model.Ouderavonden.GlobaleTijdwens.UNDEFINED ? dagdeelVoorkeur.GlobaleTijdwens.Formatted() : string.Empty;
                DagTijd = System.Globalization.CultureInfo.DefaultThreadCurrentCulture.DateTimeFormat.GetDayName(beginMoment.DayOfWeek)
                                + " " + beginMoment.ToString("dd-MM") + " / " + beginMoment.ToString("HH:mm") + " - " + eindMoment.ToString("HH:mm");
            }
        }

        public class GesprekkenPerKindViewmodel
        {
            public GesprekkenPerKindViewmodel(UserAccount account, Uitnodiging uitnodiging)
            {
                this.Naam = account.Kind.Roepnaam;

                // Keeps only the choices for this child's person id. DefaultIfEmpty adds a single
                // placeholder built from null, so a child without choices still gets one row.
                var groepKindGesprekken = uitnodiging.OuderavondInschrijving.Personeelkeuzes
                                                     .Where(pk => pk.IdPersoonLeerling == account.Kind.PersoonId)
                                                     .Select(gesprek => new GesprekkenViewModel(gesprek))
                                                     .DefaultIfEmpty(new GesprekkenViewModel(null));

                Gesprekken = new ObservableCollection<GesprekkenViewModel>(groepKindGesprekken);
            }

            public string Naam { get; set; }

            public ObservableCollection<GesprekkenViewModel> Gesprekken { get; set; }
        }

        public class GesprekkenViewModel
        {
            public GesprekkenViewModel(Personeelkeuze gesprek)
            {
                // The placeholder built from null sets this flag and leaves both names null.
                GeenKeuzesGemaakt = gesprek == null;

                DocentNaam = gesprek?.Personeelslid?.Naam;
                VakOmschrijving = gesprek?.VakOmschrijving;
                // Filled only for a double-length choice. Single choices and the placeholder get
                // an empty string.
                DubbeleDuurIndicatie = gesprek == null ? string.Empty : gesprek.DubbeleDuur ? ViewModelResourceStrings.OUDERAVOND_DUBBEL_GESPREK_INDICATIE : string.Empty;
            }
            public string DocentNaam { get; set; }
            public string VakOmschrijving { get; set; }
            public string DubbeleDuurIndicatie { get; set; }
            public bool GeenKeuzesGemaakt { get; set; }
        }
    }
}
