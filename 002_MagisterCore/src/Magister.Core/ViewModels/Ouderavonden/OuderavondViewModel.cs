/*
 * Presents one Uitnodiging, which Initialize receives as its parameter. From it the class derives
 * status text, formatted time ranges and enable flags, and it sends an afmelding or inschrijving
 * through IOuderavondenProvider. Initialize must run before any derived property is read, because
 * most of them dereference Uitnodiging without a null check. PopulateViewModelData copies the
 * configuration values, rebuilds Dagdelen, builds PersoneelKindSelecties and Fotos once, and on
 * later calls only refreshes each selection's summary. The setters of Uitnodiging,
 * TijdsWensToestaan, DagdeelVoorkeurToestaan and IsBusy re-announce dependent properties and
 * commands so bindings re-read them. ConnectivityChanged re-queries the two send commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Acr.UserDialogs;
using Magister.Api;
using Magister.Api.Model;
using Magister.Api.Model.Ouderavonden;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Extension;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using Xamarin.Forms;

namespace Magister.Core.ViewModels.Ouderavonden
{
    public class OuderavondViewModel : BaseViewModel
    {
        private readonly IUserContextService userContextService;
        private readonly IUserAccountsProvider userAccountsProvider;
        private readonly IOuderavondenProvider ouderavondenProvider;
        
        /// <summary>
        /// Kept index-aligned with PersoneelKindSelecties: both are cleared and filled in the same
        /// loop, so Fotos[i] is the PhotoStream of the child behind PersoneelKindSelecties[i].
        /// </summary>
        public List<byte[]> Fotos { get; } = new List<byte[]>();
        
        public MagisterObservableCollection<DagdeelViewModel> Dagdelen { get; } = new MagisterObservableCollection<DagdeelViewModel>();

        public MagisterObservableCollection<PersoneelKindSelectieViewModel> PersoneelKindSelecties { get; } = new MagisterObservableCollection<PersoneelKindSelectieViewModel>();
        
        private Uitnodiging uitnodiging;
        internal Uitnodiging Uitnodiging
        {
            get { return uitnodiging; }
            // Only Initialize assigns this. An Equals-equal value returns early with no
            // notifications. Otherwise the derived flags, texts and commands that read the
            // invitation are re-announced, and the property itself is announced last.
            private set
            {
                if(Equals(uitnodiging, value))
                    return;

                uitnodiging = value;
                OnPropertyChanged(nameof(IsGeroosterd));
                OnPropertyChanged(nameof(IsIngeschrevenEnVerlopen));
                OnPropertyChanged(nameof(StatusMessage));
                OnPropertyChanged(nameof(DagdelenTijdstippen));
                OnPropertyChanged(nameof(VoorkeurOmschrijving));
                OnPropertyChanged(nameof(DagdeelKeuzesGemaakt));
                OnPropertyChanged(nameof(KanDagdelenVoorkeurOpgeven));
                OnPropertyChanged(nameof(NavigateToDagdelenVoorkeurCommand));
                OnPropertyChanged(nameof(VoorkeurKeuzesGemaakt));
                OnPropertyChanged(nameof(KanInschrijvenOfAfmelden));
                OnPropertyChanged(nameof(KanAfmelden));
                OnPropertyChanged(nameof(KanAfmeldingVersturen));
                OnPropertyChanged(nameof(AfmeldenCommand));
                OnPropertyChanged(nameof(KanInschrijvingVersturen));
                OnPropertyChanged(nameof(VersturenCommand));
                OnPropertyChanged(nameof(Uitnodiging));
            }
        }

        private bool tijdsWensToestaan;
        internal bool TijdsWensToestaan
        {
            get { return tijdsWensToestaan; }
            // Together with DagdeelVoorkeurToestaan this feeds KanDagdelenVoorkeurOpgeven, so a
            // change re-announces that flag and the command whose can-execute reads it.
            set
            {
                if (tijdsWensToestaan == value) return;

                tijdsWensToestaan = value;
                OnPropertyChanged(nameof(KanDagdelenVoorkeurOpgeven));
                OnPropertyChanged(nameof(NavigateToDagdelenVoorkeurCommand));
                OnPropertyChanged(nameof(TijdsWensToestaan));
            }
        }

        private DateTime einInschrijfenLocal;
        /// <summary>
        /// Local-time copy of Ouderavond.EindeInschrijven, set in PopulateViewModelData.
        /// StatusMessage embeds it, so a change re-announces StatusMessage.
        /// </summary>
        internal DateTime EindeInschrijvenLocal
        {
            get { return einInschrijfenLocal; }
            set
            {
                if (einInschrijfenLocal == value) return;

                einInschrijfenLocal = value;
                OnPropertyChanged(nameof(StatusMessage));
                OnPropertyChanged(nameof(EindeInschrijvenLocal));
            }
        }

        private int maximaalAantalGesprekPersoneelPerOuder;
        /// <summary>
        /// Copied from Uitnodiging.MaximaalAantalGesprekkenPerOuder only when the Ouderavond has an
        /// OuderavondConfiguratie; otherwise it keeps its previous value (0 on a new instance).
        /// </summary>
        public int MaximaalAantalGesprekPersoneelPerOuder
        {
            get { return maximaalAantalGesprekPersoneelPerOuder; }
            set
            {
                if (maximaalAantalGesprekPersoneelPerOuder == value) return;

                maximaalAantalGesprekPersoneelPerOuder = value;
                OnPropertyChanged(nameof(MaximaalAantalGesprekPersoneelPerOuder));
            }
        }

        private int maximaalAantalGesprekKindPerOuder;
        public int MaximaalAantalGesprekKindPerOuder
        {
            get { return maximaalAantalGesprekKindPerOuder; }
            set
            {
                if (maximaalAantalGesprekKindPerOuder == value) return;

                maximaalAantalGesprekKindPerOuder = value;
                OnPropertyChanged(nameof(MaximaalAantalGesprekKindPerOuder));
            }
        }

        private bool dagdeelVoorkeurToestaan;
        /// <summary>
        /// Also the can-execute of NavigateToDagdelenCommand, so a change re-announces that command
        /// as well as the preference flag and its command.
        /// </summary>
        public bool DagdeelVoorkeurToestaan
        {
            get { return dagdeelVoorkeurToestaan; }
            set
            {
                if (dagdeelVoorkeurToestaan == value) return;

                dagdeelVoorkeurToestaan = value;
                OnPropertyChanged(nameof(KanDagdelenVoorkeurOpgeven));
                OnPropertyChanged(nameof(NavigateToDagdelenVoorkeurCommand));
                OnPropertyChanged(nameof(NavigateToDagdelenCommand));
                OnPropertyChanged(nameof(DagdeelVoorkeurToestaan));
            }
        }
        
        /// <summary>
        /// Resolved from the container once per instance; PopulateViewModelData initializes both
        /// child view models with the same Uitnodiging.
        /// </summary>
        public OuderavondSamenvattingViewModel Samenvatting { get; } = DependencyContainer.Instance.Resolve<OuderavondSamenvattingViewModel>();
        public OuderavondGeroosterdViewModel Rooster { get; } = DependencyContainer.Instance.Resolve<OuderavondGeroosterdViewModel>();
        
        public bool IsGeroosterd => Uitnodiging.Status == OuderavondStatus.Gerooosterd;
        
        /// <summary>
        /// True only for an invitation that is Ingeschreven and past its deadline (IsVerlopen).
        /// </summary>
        public bool IsIngeschrevenEnVerlopen => Uitnodiging.IsVerlopen &&  Uitnodiging.Status == OuderavondStatus.Ingeschreven;

        public string StatusMessage
        {
            // Chooses text by status. For Uitgenodigd, Ingeschreven and Afgemeld, an expired
            // invitation gets a fixed text, and an open one gets the local deadline formatted "dd
            // MMMM HH:mm" in the current culture. For example, 5 March 18:30 gives "05 March
            // 18:30" under an English culture. Gerooosterd has one fixed text, and any other
            // status yields an empty string.
            get
            {
                if (Uitnodiging.Status == OuderavondStatus.Uitgenodigd)
                {
                    return Uitnodiging.IsVerlopen
                        ? ViewModelResourceStrings.OUDERAVOND_STATUS_MESSAGE_VERLOPEN
                        : string.Format(ViewModelResourceStrings.OUDERAVOND_STATUS_MESSAGE_UITGENODIGD, this.EindeInschrijvenLocal.ToString("dd MMMM HH:mm"));
                }
                if (Uitnodiging.Status == OuderavondStatus.Ingeschreven)
                {
                    return Uitnodiging.IsVerlopen
                        ? ViewModelResourceStrings.OUDERAVOND_STATUS_MESSAGE_INGESCHREVEN_VERLOPEN
                        : string.Format(ViewModelResourceStrings.OUDERAVOND_STATUS_MESSAGE_INGESCHREVEN, this.EindeInschrijvenLocal.ToString("dd MMMM HH:mm"));
                }
                if (Uitnodiging.Status == OuderavondStatus.Afgemeld)
                {
                    return Uitnodiging.IsVerlopen
                        ? ViewModelResourceStrings.OUDERAVOND_STATUS_MESSAGE_AFGEMELD_VERLOPEN
                        : string.Format(ViewModelResourceStrings.OUDERAVOND_STATUS_MESSAGE_AFGEMELD, this.EindeInschrijvenLocal.ToString("dd MMMM HH:mm"));
                }
                if (Uitnodiging.Status == OuderavondStatus.Gerooosterd)
                {
                    return ViewModelResourceStrings.OUDERAVOND_STATUS_MESSAGE_GEROOSTERD;
                }

                return string.Empty;
            }
        }

        public string DagdelenTijdstippen 
        {   
            get
            {
                // Without an inschrijving or without dagdeel choices, the no-availability text is
                // shown. Otherwise each BeschikbareDagdelen entry is formatted by FormatTijdstip
                // and joined with ", ", e.g. "Mon 04-03 19:00 - 21:00, Tue 05-03 19:00 - 20:30".
                if (Uitnodiging?.OuderavondInschrijving == null || !Uitnodiging.DagdeelKeuzesGemaakt)
                {
                    return ViewModelResourceStrings.OUDERAVOND_GEEN_BESCHIKBAARHEID_GESELECTEERD;
                }

                var tijdstippen = Uitnodiging.OuderavondInschrijving.BeschikbareDagdelen.Select(FormatTijdstip);
                return string.Join(", ", tijdstippen);
            }
        }
        /// <summary>
        /// Shows the not-required text unless the inschrijving has a preference dagdeel. Otherwise
        /// it lists BeschikbareDagdelen with preferred entries first, because OrderByDescending on
        /// a bool puts true before false, and formats each with FormatTijdstipVoorkeur.
        /// </summary>
        public string VoorkeurOmschrijving => 
            Uitnodiging?.OuderavondInschrijving == null || !Uitnodiging.OuderavondInschrijving.HasVoorkeurDagdeel
                ? ViewModelResourceStrings.OUDERAVOND_DAGDEEL_NIET_VERPLICHT 
                : string.Join(", ", Uitnodiging?.OuderavondInschrijving.BeschikbareDagdelen.OrderByDescending(dd => dd.IsVoorkeursDagdeel).Select(FormatTijdstipVoorkeur));

        public bool DagdeelKeuzesGemaakt => Uitnodiging.DagdeelKeuzesGemaakt;
        public bool VoorkeurKeuzesGemaakt => Uitnodiging.VoorkeurKeuzesGemaakt;
        /// <summary>
        /// Preferences can be given only once dagdeel choices exist and the configuration allows
        /// either a dagdeel preference or a time wish.
        /// </summary>
        public bool KanDagdelenVoorkeurOpgeven => (DagdeelVoorkeurToestaan || TijdsWensToestaan) && DagdeelKeuzesGemaakt;
        
        public bool KanInschrijvenOfAfmelden
        {
            get
            {
                // Only open invitations (not IsVerlopen) in status Uitgenodigd, Afgemeld or
                // Ingeschreven qualify; Gerooosterd and any other status give false.
                return (Uitnodiging.Status == OuderavondStatus.Uitgenodigd || Uitnodiging.Status == OuderavondStatus.Afgemeld || Uitnodiging.Status == OuderavondStatus.Ingeschreven)
                       && !Uitnodiging.IsVerlopen;
            }
        }

        public bool KanAfmelden
        {
            get
            {
                // Also false while IsBusy, so the IsBusy override has to re-announce this flag.
                return !Uitnodiging.IsVerlopen
                       && Uitnodiging.Status != OuderavondStatus.Afgemeld 
                       && Uitnodiging.Status != OuderavondStatus.Gerooosterd
                       && !IsBusy
                       && !Uitnodiging.IsVerlopen;
            }
        }

        public override bool IsBusy
        {
            get { return base.IsBusy; }
            // On a real change, this raises notifications and re-runs CanExecute on both send
            // commands so their buttons disable during a call. The OnPropertyChanged calls after
            // the if run on every set, including one that leaves the value unchanged.
            set
            {
                if (base.IsBusy != value)
                {
                    base.IsBusy = value;
                    RaisePropertyChanged(() => KanAfmelden);
                    RaisePropertyChanged(() => KanInschrijvenOfAfmelden);
                    AfmeldenCommand.ChangeCanExecute();
                    VersturenCommand.ChangeCanExecute();
                }

                OnPropertyChanged(nameof(KanAfmelden));
                OnPropertyChanged(nameof(KanAfmeldingVersturen));
                OnPropertyChanged(nameof(AfmeldenCommand));
                OnPropertyChanged(nameof(KanInschrijvingVersturen));
                OnPropertyChanged(nameof(VersturenCommand));
            }
        }
        /// <summary>
        /// Can-execute of AfmeldenCommand. IsConnected comes from the base class, and
        /// ConnectivityChanged re-queries the command when the connection changes.
        /// </summary>
        public bool KanAfmeldingVersturen => KanAfmelden && IsConnected;
        /// <summary>
        /// Requires a changed inschrijving that passes KanVersturen against the
        /// OuderavondConfiguratie, a status other than Gerooosterd, no call in progress, a
        /// connection and an open deadline. It reads OuderavondInschrijving and Ouderavond without
        /// null checks.
        /// </summary>
        public bool KanInschrijvingVersturen => Uitnodiging.OuderavondInschrijving.IsGewijzigd 
            && Uitnodiging.OuderavondInschrijving.KanVersturen(Uitnodiging.Ouderavond.OuderavondConfiguratie)
            && Uitnodiging.Status != OuderavondStatus.Gerooosterd 
            && !IsBusy 
            && IsConnected
            && !Uitnodiging.IsVerlopen;


        private Command navigateToSamenVattingCommand;
        /// <summary>
        /// Each command is created on first read and cached in its field. This one passes the whole
        /// Uitnodiging as the navigation parameter, while the other page commands pass only its Id.
        /// </summary>
        public Command NavigateToSamenVattingCommand => navigateToSamenVattingCommand ?? (navigateToSamenVattingCommand = new Command(async () => {
            await NavigationService.NavigateToPageAsync(Pages.OuderavondInschrijvingSamenvatting, this.Uitnodiging, false);
        }));
        
        private Command navigateToBelangrijkeInformatieCommand;
        public Command NavigateToBelangrijkeInformatieCommand => navigateToBelangrijkeInformatieCommand ?? (navigateToBelangrijkeInformatieCommand = new Command(async () =>
        {
            await NavigationService.NavigateToPageAsync(Pages.OuderavondBelangrijkeInformatie, Uitnodiging.Id, false);
        }));

        private Command navigateToDagdelenCommand;
        /// <summary>
        /// Can execute only while DagdeelVoorkeurToestaan is set; that flag's setter re-announces
        /// this command.
        /// </summary>
        public Command NavigateToDagdelenCommand => navigateToDagdelenCommand ?? (navigateToDagdelenCommand = new Command(async () => {
            await NavigationService.NavigateToPageAsync(Pages.OuderavondDagdelenKiezer, this.Uitnodiging.Id, false);
        }, () => { return this.DagdeelVoorkeurToestaan; }));
        
        private Command navigateToDagdelenVoorkeurCommand;
        /// <summary>
        /// Its can-execute is KanDagdelenVoorkeurOpgeven, so it follows both configuration flags
        /// and the dagdeel choices.
        /// </summary>
        public Command NavigateToDagdelenVoorkeurCommand => navigateToDagdelenVoorkeurCommand ?? (navigateToDagdelenVoorkeurCommand = new Command(async () => {
            await NavigationService.NavigateToPageAsync(Pages.OuderavondDagdelenVoorkeurKiezer, this.Uitnodiging.Id, false);
        }, () => this.KanDagdelenVoorkeurOpgeven));

        private Command afmeldenCommand;
        public Command AfmeldenCommand => afmeldenCommand ?? (afmeldenCommand = new Command(async () =>
        {
            // IsBusy is set around the provider call so both send commands disable meanwhile.
            // HandleProviderCallExceptions wraps the call with the dialog, account and
            // authentication services. Afterwards the outcome is read from Uitnodiging.IsAfgemeld,
            // and the confirmation with the deadline appears only when it is set.
            IsBusy = true;
            await ServiceCallHelper.HandleProviderCallExceptions(ouderavondenProvider.SendOuderavondAfmelding(userContextService.AccountId, Uitnodiging), 
                DialogService, this.UserAccountsProvider, AuthenticateService, userContextService);
            IsBusy = false;
            if (Uitnodiging.IsAfgemeld)
            {
                await DialogService.ShowAlertAsync(ViewModelResourceStrings.OUDERAVOND_AFGEMELD_TITLE, 
                    GetAfmeldMessage(ViewModelResourceStrings.OUDERAVOND_AFGEMELD_INHOUD));
            }
        }, () => KanAfmeldingVersturen));

        private Command versturenCommand;
        public Command VersturenCommand => versturenCommand ?? (versturenCommand = new Command(async () =>
        {
            // Same busy handling as AfmeldenCommand. The confirmation appears only if the
            // invitation's status is Ingeschreven after the call.
            IsBusy = true;
            await ServiceCallHelper.HandleProviderCallExceptions(ouderavondenProvider.SendOuderavondInschrijving(userContextService.AccountId, Uitnodiging), 
                DialogService, this.UserAccountsProvider, AuthenticateService, userContextService);
            IsBusy = false;
            if (Uitnodiging.Status == OuderavondStatus.Ingeschreven)
            {
                await DialogService.ShowAlertAsync(ViewModelResourceStrings.OUDERAVOND_VERSTUURD_TITLE, 
                    GetVerstuurMessage(ViewModelResourceStrings.OUDERAVOND_VERSTUURD_INHOUD));
            }
        }, () => KanInschrijvingVersturen));
        
        public OuderavondViewModel(
            IUserContextService userContextService, 
            IUserAccountsProvider userAccountsProvider, 
            IOuderavondenProvider ouderavondenProvider)
        {
            // Each dependency is mandatory; a null throws ArgumentNullException naming the
            // parameter.
            this.userContextService = userContextService ?? throw new ArgumentNullException(nameof(userContextService));
            this.userAccountsProvider = userAccountsProvider ?? throw new ArgumentNullException(nameof(userAccountsProvider));
            this.ouderavondenProvider = ouderavondenProvider ?? throw new ArgumentNullException(nameof(ouderavondenProvider));
        }

        public override void Initialize(object parameter)
        {
            // Anything other than an Uitnodiging, including null, throws ArgumentException before
            // any state is changed.
            this.Uitnodiging = parameter as Uitnodiging ?? throw new ArgumentException(nameof(parameter));
            this.PopulateViewModelData();
        }

        private void PopulateViewModelData()
        {
            this.PageTitle = Uitnodiging.Ouderavond.Titel;
            this.LogTitle = "Ouderavond";
            this.EindeInschrijvenLocal = Uitnodiging.Ouderavond.EindeInschrijven.ToLocalTime();

            this.Samenvatting.Initialize(Uitnodiging);
            this.Rooster.Initialize(Uitnodiging);

            // Without an OuderavondConfiguratie, the limit and both preference flags keep their
            // previous values.
            if (Uitnodiging.Ouderavond.OuderavondConfiguratie != null)
            {
                this.MaximaalAantalGesprekPersoneelPerOuder = Uitnodiging.MaximaalAantalGesprekkenPerOuder;
                this.DagdeelVoorkeurToestaan = Uitnodiging.Ouderavond.OuderavondConfiguratie.DagdeelVoorkeurToestaan;
                this.TijdsWensToestaan = Uitnodiging.Ouderavond.OuderavondConfiguratie.TijdsWensToestaan;
            }

            // Dagdelen is cleared and rebuilt from the source on each call; a null DagDelen leaves
            // the current items in place.
            if (Uitnodiging.Ouderavond.DagDelen != null)
            {
                Dagdelen.Clear();
                foreach (var dagdeel in Uitnodiging.Ouderavond.DagDelen)
                {
                    Dagdelen.Add(new DagdeelViewModel(dagdeel));
                }
            }

            // Child selections are built only while the collection is empty. Later calls only
            // refresh each entry's count, so children that appear in MogelijkePersoneelkeuzes
            // afterwards are not added.
            if (PersoneelKindSelecties.Count == 0)
            {
                if (Uitnodiging.MogelijkePersoneelkeuzes != null && Uitnodiging.MogelijkePersoneelkeuzes.Count > 0)
                {
                    var kindids = Uitnodiging.MogelijkePersoneelkeuzes.Select(ps => ps.IdPersoonLeerling).ToList();
                    // Keeps accounts of the current person at the current SchoolHost that are
                    // ZichtbaarVoorOuder and whose child is in MogelijkePersoneelkeuzes. A child
                    // listed in several keuzes is still added once per matching account, not once
                    // per keuze.
                    var kinderen = this.userAccountsProvider.GetUserAccounts()
                        .Where(a => a.PersonId == userContextService.MijnPersoonId && a.SchoolHost == userContextService.SchoolHost && a.ZichtbaarVoorOuder)
                        .Where(k => kindids.Contains(k.Kind.PersoonId));

                    PersoneelKindSelecties.Clear();
                    this.Fotos.Clear();
                    foreach (var kind in kinderen)
                    {
                        PersoneelKindSelecties.Add(new PersoneelKindSelectieViewModel(Uitnodiging, kind.Kind));
                        Fotos.Add(kind.PhotoStream);
                    }
                }
            }
            else
            {
                foreach (var persoknel in PersoneelKindSelecties)
                {
                    persoknel.UpdateKeuzeOmschrijving(this.Uitnodiging);
                }
            }

            // Everything is re-evaluated explicitly because the setters above notify only when a
            // value actually changes, and the derived values also depend on the new invitation.
            this.AfmeldenCommand.ChangeCanExecute();
            this.VersturenCommand.ChangeCanExecute();

            RaisePropertyChanged(() => IsBusy);
            RaisePropertyChanged(() => KanInschrijvenOfAfmelden);
            RaisePropertyChanged(() => IsGeroosterd);
            RaisePropertyChanged(() => DagdeelKeuzesGemaakt);
            RaisePropertyChanged(() => VoorkeurOmschrijving);
            RaisePropertyChanged(() => VoorkeurKeuzesGemaakt);
            RaisePropertyChanged(() => KanDagdelenVoorkeurOpgeven);
            RaisePropertyChanged(() => StatusMessage);
            RaisePropertyChanged(() => DagdelenTijdstippen);
        }

        public override void ConnectivityChanged(bool isConnected)
        {
            // Only the two send commands read IsConnected, so only they are re-queried.
            AfmeldenCommand.ChangeCanExecute();
            VersturenCommand.ChangeCanExecute();
        }

        private string GetAfmeldMessage(string text)
        {
            // The deadline, converted to local time and formatted "dd MMMM HH:mm", fills
            // placeholder {0} of the resource text; GetVerstuurMessage does the same.
            string antwoordDatum = this.Uitnodiging.Ouderavond.EindeInschrijven.ToLocalTime().ToString("dd MMMM HH:mm");
            return string.Format(text, antwoordDatum);
        }
        private string GetVerstuurMessage(string text)
        {
            string antwoordDatum = this.Uitnodiging.Ouderavond.EindeInschrijven.ToLocalTime().ToString("dd MMMM HH:mm");
            return string.Format(text, antwoordDatum);
        }

        private string FormatTijdstip(Dagdeel dd)
        {
            var voorstelling = "{0} - {1}";
            // Formats the local begin with day name and date, and the end as time only, using
            // CultureInfo.DefaultThreadCurrentCulture (the current culture when that is null). For
            // example, 19:00 to 21:00 on Monday 4 March gives "Mon 04-03 19:00 - 21:00" under an
            // English culture. A range across midnight shows only the end's hour.
            string begintijd = dd.Beginmoment.ToLocalTime().ToString("ddd dd-MM HH:mm", CultureInfo.DefaultThreadCurrentCulture);
            string eindtijd = dd.Eindmoment.ToLocalTime().ToString("HH:mm", CultureInfo.DefaultThreadCurrentCulture);

            return string.Format(voorstelling, begintijd, eindtijd);
        }

        private string FormatTijdstip(DagdeelVoorkeur dd)
        {
            var voorstelling = "{0} - {1}";
            // Same layout for a DagdeelVoorkeur, using its own Beginmoment and Eindmoment.
            string begintijd = dd.Beginmoment.ToLocalTime().ToString("ddd dd-MM HH:mm", CultureInfo.DefaultThreadCurrentCulture);
            string eindtijd = dd.Eindmoment.ToLocalTime().ToString("HH:mm", CultureInfo.DefaultThreadCurrentCulture);

            return string.Format(voorstelling, begintijd, eindtijd);
        }
        
        private string FormatTijdstipVoorkeur(DagdeelVoorkeur dd)
        {
            var voorstelling = "{0} - {1} ({2})";
            // Uses the GlobaleTijdwens moments rather than Beginmoment and Eindmoment. In brackets
            // it appends the preference label for a preferred dagdeel, or otherwise the
            // GlobaleTijdwens.Formatted() text.
            string begintijd = dd.GlobaleTijdwensBeginMoment.ToLocalTime().ToString("ddd dd-MM HH:mm", CultureInfo.DefaultThreadCurrentCulture);
            string eindtijd = dd.GlobaleTijdwensEindMoment.ToLocalTime().ToString("HH:mm", CultureInfo.DefaultThreadCurrentCulture);
            
            return string.Format(voorstelling, begintijd, eindtijd, dd.IsVoorkeursDagdeel ? ViewModelResourceStrings.OUDERAVOND_VOORKEUR : dd.GlobaleTijdwens.Formatted());
        }
    }
}
