/*
 * Shows the scheduled conversations of one parent-evening invitation, grouped per child.
 * Initialize takes the invitation as its parameter, and the property setter raises notifications
 * for the location fields. Only when the status is Ingepland does it load the user's accounts. It
 * then picks the children that belong to the invitation and builds one group per child. Each group
 * lists one GesprekViewModel per staff choice for that child, or a single placeholder when the
 * child has none. The collection is cleared on every Initialize, so initialising again replaces
 * the list instead of adding to it.
 */
using Magister.Api.Model;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using Magister.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class OuderavondGeroosterdViewModel : BaseViewModel
    {
        #region Fields and Properties

        readonly IUserAccountsProvider userAccountsProvider;
        readonly IUserContextService userContextService;

        Uitnodiging uitnodiging;
        /// <summary>
        /// The setter ignores a value that is equal to the current one. Otherwise it notifies the
        /// two location properties that are derived from it, as well as itself.
        /// </summary>
        internal Uitnodiging Uitnodiging
        {
            get
            {
                return uitnodiging;
            }
            set
            {
                if (Equals(uitnodiging, value))
                    return;

                uitnodiging = value;

                OnPropertyChanged(nameof(Locatie));
                OnPropertyChanged(nameof(LocatieAdres));
                OnPropertyChanged(nameof(Uitnodiging));
            }
        }

        /// <summary>
        /// The null-conditional chain gives null when there is no invitation or no registration
        /// yet.
        /// </summary>
        public string Locatie => Uitnodiging?.OuderavondInschrijving?.LocatieOmschrijving;
        public string LocatieAdres => Uitnodiging?.OuderavondInschrijving?.LocatieAdres;

        public MagisterObservableCollection<GesprekkenPerKindViewmodel> KindGesprekken { get; } = new MagisterObservableCollection<GesprekkenPerKindViewmodel>();
        #endregion

        #region Constructors
        public OuderavondGeroosterdViewModel(IUserAccountsProvider userAccountsProvider, IUserContextService userContextService)
        {
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
        }
        #endregion

        #region Lifecycle

        public override void Initialize(object parameter)
        {
            // The parameter must be an Uitnodiging; null or any other type throws
            // ArgumentNullException.
            Uitnodiging = parameter as Uitnodiging ?? throw new ArgumentNullException(nameof(parameter));

            // The list is cleared before the status check, so for any status other than Ingepland
            // the list stays empty.
            KindGesprekken.Clear();
            if (Uitnodiging.Status == OuderavondStatus.Ingepland)
            {
                var accounts = userAccountsProvider.GetUserAccounts(userContextService.MijnPersoonId, userContextService.SchoolHost);
                // Builds one group for each account that Uitnodiging.GetOuderavondKinderen selects
                // from the user's accounts.
                var collection = Uitnodiging.GetOuderavondKinderen(accounts).Select(kind => new GesprekkenPerKindViewmodel(kind, Uitnodiging)).ToList();
                KindGesprekken.AddRange(collection, System.Collections.Specialized.NotifyCollectionChangedAction.Add);

                RaisePropertyChanged(() => Locatie);
                RaisePropertyChanged(() => LocatieAdres);
            }
        }
        #endregion

        #region subclasses
        public class GesprekkenPerKindViewmodel
        {
            public GesprekkenPerKindViewmodel(UserAccount account, Uitnodiging uitnodiging)
            {
                Naam = "Gesprekken " + account.Kind.Roepnaam;
                // Keeps only the staff choices whose pupil id is this child's. DefaultIfEmpty
                // makes sure the list is never empty: a child with no choices gets one placeholder
                // item with GeenGespreksVerzoeken set to true.
                var c = uitnodiging.OuderavondInschrijving.Personeelkeuzes.Where(pk => pk.IdPersoonLeerling == account.Kind.PersoonId).Select(gesprek => new GesprekViewModel(gesprek)).DefaultIfEmpty(new GesprekViewModel());
                Gesprekken = new ObservableCollection<GesprekViewModel>(c);
            }
            public string Naam { get; set; }
            public ObservableCollection<GesprekViewModel> Gesprekken { get; set; }
        }

        /// <summary>
        /// Each boolean flag has an inverse property next to it, so the view can bind visibility
        /// either way.
        /// </summary>
        public class GesprekViewModel
        {
            /// <summary>
            /// This entry is for if a kind has no availible gespreksverzoeken 
            /// </summary>
			public GesprekViewModel()
			{
                // In the placeholder, all other properties keep their default values (false or
                // null).
                GeenGespreksVerzoeken = true;
			}
            public GesprekViewModel(Personeelkeuze gesprek)
            {
                GeenGespreksVerzoeken = false;

                IsVolgeboekt = gesprek.IsPersoneelslidVolgeboekt;
                DocentNaam = gesprek.Personeelslid?.Naam;
                HasVakOmschrijving = !string.IsNullOrWhiteSpace(gesprek.VakOmschrijving);
                VakOmschrijving = gesprek.VakOmschrijving;
                // Date and time are only built when BeginTijd has a value, and EindTijd is then
                // read with .Value, so it must also be set. For example, a local start of 19:00
                // and end of 19:15 gives "<day name> dd MMM yyyy van 19:00 tot 19:15 uur".
                DatumTijdstip = !gesprek.BeginTijd.HasValue ? null : DatumFormat(gesprek.BeginTijd.Value.ToLocalTime()) + " " + TijdstipFormat(gesprek.BeginTijd.Value.ToLocalTime(), gesprek.EindTijd.Value.ToLocalTime());
                // The room is only shown when a time has been scheduled, together with
                // DatumTijdstip.
                Ruimte = !gesprek.BeginTijd.HasValue ? null : gesprek.Ruimte;
            }

            public bool GeenGespreksVerzoeken { get; }
            public bool WelGespreksVerzoeken => !GeenGespreksVerzoeken;

            public bool IsVolgeboekt { get; }
            public bool IsIngeboekt => !IsVolgeboekt;

            public string DocentNaam { get; }
            public bool HasVakOmschrijving { get; }

            /// <summary>
            /// vak van docent
            /// </summary>
            public string VakOmschrijving { get; }
            public string DatumTijdstip { get; }
            public string Ruimte { get; }

            /// <summary>
            /// The day name comes from CultureInfo.DefaultThreadCurrentCulture, while the "dd MMM
            /// yyyy" part uses the current thread's culture.
            /// </summary>
            string DatumFormat(DateTime begin) => CultureInfo.DefaultThreadCurrentCulture.DateTimeFormat.GetDayName(begin.DayOfWeek) + " " + begin.ToString("dd MMM yyyy");
            /// <summary>
            /// "HH" gives 24-hour times, such as "van 09:05 tot 09:20 uur".
            /// </summary>
            string TijdstipFormat(DateTime begin, DateTime eind) => "van " + begin.ToString("HH:mm") + " tot " + eind.ToString("HH:mm") + " uur";

        }
        #endregion
    }
}
