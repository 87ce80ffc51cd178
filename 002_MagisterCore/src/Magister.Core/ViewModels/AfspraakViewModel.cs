/*
 * Backs the detail page of one Afspraak. Initialize fills the page at once from provider caches
 * using an (afspraakId, maatregelId) pair. InitializeAsync then, when connected, refetches the
 * afspraak, its Opdracht, its Studiewijzers and its Keuzewerktijd if their data is missing or at
 * least five minutes old. Edit, delete and create rights combine the connection state with
 * user-context privileges and are recomputed by ConnectedChanged and after each load. The provider
 * pushes replaced or updated afspraken through messenger subscriptions made in the constructor and
 * removed in CleanUp. Initialize must run before InitializeAsync, which reads the ids and cached
 * object it leaves behind.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Magister.Api.EventArgs;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Api.Enum;
using Magister.Core.Enums;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using DravaRel.Models.Entities.Accounts;
using Xamarin.Forms;
using Magister.Api.Interface;
using Magister.Api.Model.Opdrachten;
using DravaRel.Utils;
using Command = Xamarin.Forms.Command;

namespace Magister.Core.ViewModels
{
    /// <summary>
    /// Most read-only properties are computed from SelectedObject and raise no change of their own.
    /// The SelectedObject setter and UpdateUIProperties announce them instead, so a new derived
    /// property must be added to one of those lists to reach the view.
    /// </summary>
    public class AfspraakViewModel : Base.BaseViewModel
    {
        /// <summary>
        /// Every dependency is required: a null one throws ArgumentNullException before any
        /// messenger subscription is made.
        /// </summary>
        public AfspraakViewModel(IAfsprakenProvider afsprakenProvider, IUserContextService userContextService,
            IOpdrachtenProvider opdrachtenProvider, IKeuzewerktijdProvider keuzewerktijdProvider, IStudiewijzersProvider studiewijzersProvider,
            IMessengerService messengerService)
        {
            // The rights start false. ConnectedChanged sets all three and UpdateUIProperties sets
            // edit and delete, so none is granted before one of those runs.
            CanDeleteAfspraak = false;
            CanEditAfspraak = false;
            CanCreateAfspraak = false;

            // Add Provider
            this.afsprakenProvider = afsprakenProvider ??
                                      throw new ArgumentNullException(nameof(afsprakenProvider));
            this.userContextService = userContextService ??
                                      throw new ArgumentNullException(nameof(userContextService));
            this.opdrachtenProvider = opdrachtenProvider ??
                                        throw new ArgumentNullException(nameof(opdrachtenProvider));
            this.keuzewerktijdProvider = keuzewerktijdProvider ??
                                          throw new ArgumentNullException(nameof(keuzewerktijdProvider));
            this.studiewijzersProvider = studiewijzersProvider ??
                                        throw new ArgumentNullException(nameof(studiewijzersProvider));
            this.messengerService = messengerService ??
                                    throw new ArgumentNullException(nameof(messengerService));

            Date = DateTime.Now;
            ShowTijden = true;

            Studiewijzers = new MagisterObservableCollection<Studiewijzer>();

            // Register Events
            messengerService.Subscribe<AfsprakenProvider, MessageEventArgs<Afspraak>>(this,
               MessageType.AppointmentReplaced.ToString(), OnMessageReplace);
            // Messages are keyed by the MessageType name as a string. CleanUp unsubscribes with
            // the same sender type, argument type and key, so a change to any of them here needs
            // the same change there or the unsubscribe will not match.
            messengerService.Subscribe<AfsprakenProvider, Afspraak>(this, MessageType.AppointmentUpdate.ToString(),
                OnMessageUpdate);
        }

        #region Variables

        /// <summary>
        /// Set by Initialize and by OnMessageReplace. When it is greater than zero, InitializeAsync
        /// refetches the afspraak by this id; otherwise it rereads the maatregel by maatregelId.
        /// </summary>
        private int afspraakId;
        private int maatregelId;
        /// <summary>
        /// Staleness window in minutes, shared by ShouldRefresh and the Studiewijzer check: data
        /// synchronized at 10:00 counts as stale from 10:05 on.
        /// </summary>
        private const int REFFRESH_TIMEOUT = 5;
        private readonly IAfsprakenProvider afsprakenProvider;
        private readonly IUserContextService userContextService;
        private readonly IOpdrachtenProvider opdrachtenProvider;
        private readonly IKeuzewerktijdProvider keuzewerktijdProvider;
        private readonly IStudiewijzersProvider studiewijzersProvider;
        private readonly IMessengerService messengerService;
        private Afspraak selectedObject;
        private Opdracht opdracht;
        private Keuzewerktijd keuzewerktijd;
        private DateTime date;

        private bool showTijden;

        private bool canCreateAfspraak;
        private bool canEditAfspraak;
        private bool canDeleteAfspraak;

        /// <summary>
        /// Gets the Models.Afspraak model for the UI.
        /// </summary>
        /// <value>The selected object.</value>
        public Afspraak SelectedObject
        {
            get
            {
                return selectedObject;
            }
            private set
            {
                // Assigning an object equal to the current one returns early, so no notifications
                // are raised.
                if (Equals(selectedObject, value))
                {
                    return;
                }

                selectedObject = value;

                // Every property computed from SelectedObject is re-announced here because those
                // getters have no backing field of their own. CanEditAfspraak and
                // CanDeleteAfspraak are not in this list and only change when UpdateUIProperties
                // or ConnectedChanged runs.
                OnPropertyChanged(nameof(LastSynchronized));
                OnPropertyChanged(nameof(LastSynchronizedDisplay));
                OnPropertyChanged(nameof(HasKeuzewerktijd));
                OnPropertyChanged(nameof(CanGotoHuiswerk));
                // EditCommand returns a new Command on each read, so announcing it makes bindings
                // fetch a fresh instance whose canExecute reads the current state.
                OnPropertyChanged(nameof(EditCommand));
                OnPropertyChanged(nameof(ToonAlsLes));
                OnPropertyChanged(nameof(HuiswerkOfInformatie));
                OnPropertyChanged(nameof(ToonAlsAfspraak));
                OnPropertyChanged(nameof(ToonAlsRoostervrij));
                OnPropertyChanged(nameof(ToonAlsMaatregel));
                OnPropertyChanged(nameof(KanKeuzeWerktijdWijzigen));
                OnPropertyChanged(nameof(SelectedObject));
            }
        }

        public Opdracht Opdracht
        {
            get
            {
                return this.opdracht;
            }
            private set
            {
                if (Equals(this.opdracht, value))
                {
                    return;
                }

                this.opdracht = value;
                OnPropertyChanged(nameof(Opdracht));
            }
        }

        public Keuzewerktijd Keuzewerktijd
        {
            get
            {
                return this.keuzewerktijd;
            }
            private set
            {
                if (Equals(this.keuzewerktijd, value))
                {
                    return;
                }

                this.keuzewerktijd = value;
                // KeuzewerktijdOmschrijving is derived from this value, so it is announced along
                // with it.
                OnPropertyChanged(nameof(KeuzewerktijdOmschrijving));
                OnPropertyChanged(nameof(Keuzewerktijd));
            }
        }

        /// <summary>
        /// Shows "-" while no Keuzewerktijd is loaded, including during the fetch in
        /// GetSetKeuzewerktijd, which clears the value first.
        /// </summary>
        public string KeuzewerktijdOmschrijving =>
            this.Keuzewerktijd == null ? "-" : this.keuzewerktijd.Omschrijving;

        public DateTime Date
        {
            get => date;
            set
            {
                if (DateTime.Equals(date, value))
                {
                    return;
                }

                date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        public bool ShowTijden
        {
            get => this.showTijden;
            set
            {
                if (value == this.showTijden)
                {
                    return;
                }

                this.showTijden = value;
                OnPropertyChanged(nameof(ShowTijden));
            }
        }

        /// <summary>
        /// Gets the last synchronized time of the Afspraak.
        /// </summary>
        /// <value>The last synchronized time.</value>
        public DateTime LastSynchronized => SelectedObject?.LastSynchronized ?? DateTime.MinValue;

        /// <summary>
        /// Gets last synchronized value to display on UI.
        /// </summary>
        /// <value>The last synchronized display value.</value>
        public string LastSynchronizedDisplay => CalendarHelper.FormatLastSynchronized(this.LastSynchronized);

        /// <summary>
        /// Gets a value indicating whether this Afspraak has Studiewijzers.
        /// </summary>
        /// <value><c>true</c> if this instance has Studiewijzers; otherwise, <c>false</c>.</value>
        public bool HasStudiewijzers => Studiewijzers?.Any() ?? false;

        /// <summary>
        /// Gets a value indicating whether this instance has keuzewerktijd.
        /// </summary>
        /// <value><c>true</c> if this instance has keuzewerktijd; otherwise, <c>false</c>.</value>
        public bool HasKeuzewerktijd => SelectedObject != null && SelectedObject.HasKeuzewerktijd;

        /// <summary>
        /// Holds the Studiewijzers shown for the afspraak. Initialize empties it through CleanUp
        /// and refills it from the cached afspraak, and InitializeAsync replaces its contents with
        /// fetched ones. StudiewijzerTitels joins their titles, so two entries titled A and B give
        /// "A, B", and an empty collection gives an empty string.
        /// </summary>
        private MagisterObservableCollection<Studiewijzer> Studiewijzers = new MagisterObservableCollection<Studiewijzer>();

        /// <summary>
        /// Gets a concatenated list of Studiewijzer titels.
        /// </summary>
        /// <value>The Studiewijzer titels.</value>
        public string StudiewijzerTitels
            => Studiewijzers == null ? string.Empty : string.Join(", ", Studiewijzers?.Select(sw => sw.Titel).ToArray());

        /// <summary>
        /// Determines if command GotoHuiswerk can be executed.
        /// </summary>
        public bool CanGotoHuiswerk => this.SelectedObject?.AfspraakId > 0;

        /// <summary>
        /// Navigates to 'Huiswerk'.
        /// </summary>
        public Command GotoHuiswerk
        {
            get
            {
                // Like the other Goto commands, a new Command is built on each read and has no
                // canExecute. The null check inside makes execution do nothing when no afspraak is
                // selected.
                return new Command(async () =>
                {
                    if (SelectedObject != null)
                    {
                        await NavigationService.NavigateToPageAsync(Pages.Huiswerk,
                            this.SelectedObject);
                    }
                });
            }
        }

        /// <summary>
        /// Navigates to <see cref="Opdracht"/>
        /// </summary>
        public Command GotoOpdracht
        {
            get
            {
                return new Command(async () =>
                {
                    if (SelectedObject != null)
                    {
                        // The Opdracht page receives only the id, not the Opdracht loaded by this
                        // view model.
                        await this.NavigationService.NavigateToPageAsync(Pages.Opdracht, SelectedObject.OpdrachtId);
                    }
                });
            }
        }

        /// <summary>
        /// Navigates to 'Keuzewerktijd'.
        /// </summary>
        public Command GotoKeuzewerktijd
        {
            get
            {
                return new Command(async () =>
                {
                    // KanKeuzeWerktijdWijzigen is false when SelectedObject is null, so the
                    // SelectedObject access below is only reached with a selection.
                    if (this.KanKeuzeWerktijdWijzigen && Keuzewerktijd != null)
                    {
                        // The parameter is a tuple of the loaded Keuzewerktijd and the afspraak's
                        // IsKWTPlaceholder flag, and the target page receives it in that order.
                        await NavigationService.NavigateToPageAsync(Pages.Keuzewerktijd, ( Keuzewerktijd,
                            this.SelectedObject.IsKWTPlaceholder));
                    }
                });
            }
        }

        /// <summary>
        /// Navigates to Studiewijzers for this Afspraak <see cref="StudiewijzerDetailViewModel"/>
        /// </summary>
        public Command GotoStudiewijzers
        {
            get
            {
                return new Command(async () =>
                {
                    if (SelectedObject != null)
                    {
                        await NavigationService.NavigateToPageAsync(Pages.AfspraakStudiewijzer,
                            SelectedObject);
                    }
                });
            }
        }

        /// <summary>
        /// Deletes selected afspraak
        /// </summary>
        /// <value>The delete command.</value>
        public Command DeleteCommand
        {
            get
            {
                return new Command(async () =>
                {
                    // Nothing is deleted unless the user confirms; a cancelled dialog ends the
                    // command.
                    var result = await UserDialogs.Instance.ConfirmAsync(
                        "De Afspraak definitief verwijderen?", "Afspraak verwijderen");

                    if (result)
                    {
                        var success = await Delete();
                        if (success)
                        {
                            // Navigation back happens only after a successful delete. It is posted
                            // to the main thread so it runs on the UI thread whichever thread the
                            // delete finished on.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                await NavigationService.NavigateBackAsync();
                            });
                        }
                    }
                }, () => CanDeleteAfspraak);
            }
        }

        /// <summary>
        /// Opens editor modal.
        /// </summary>
        /// <value>The edit command.</value>
        public Command EditCommand
        {
            get
            {
                // Opens the editor modally with the selected afspraak. The canExecute lambda reads
                // CanEditAfspraak each time the view queries it.
                return new Command(
                    () =>
                    NavigationService.NavigateToPageModalAsync(Pages.EditAfspraak, SelectedObject),
                    () => CanEditAfspraak);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the user has privilege to create an Afspraak.
        /// </summary>
        public bool CanCreateAfspraak
        {
            get
            {
                return this.canCreateAfspraak;
            }
            private set
            {
                if (this.canCreateAfspraak == value)
                {
                    return;
                }

                this.canCreateAfspraak = value;
                this.OnPropertyChanged(nameof(CanCreateAfspraak));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can edit afspraak.
        /// </summary>
        /// <value><c>true</c> if this instance can edit this afspraak; otherwise, <c>false</c>.</value>
        public bool CanEditAfspraak
        {
            get
            {
                return this.canEditAfspraak;
            }
            private set
            {
                if (this.canEditAfspraak == value)
                {
                    return;
                }

                this.canEditAfspraak = value;
                // EditCommand is rebuilt on every read, so announcing it makes bound views fetch a
                // Command whose canExecute reflects the new value.
                OnPropertyChanged(nameof(EditCommand));
                OnPropertyChanged(nameof(CanEditAfspraak));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance can delete afspraak.
        /// </summary>
        /// <value><c>true</c> if this instance can delete this afspraak; otherwise, <c>false</c>.</value>
        public bool CanDeleteAfspraak
        {
            get
            {
                return this.canDeleteAfspraak;
            }
            private set
            {
                if (this.canDeleteAfspraak == value)
                {
                    return;
                }

                this.canDeleteAfspraak = value;
                // Same reasoning as for EditCommand: the re-announced DeleteCommand is a new
                // instance that sees the changed right.
                OnPropertyChanged(nameof(DeleteCommand));
                OnPropertyChanged(nameof(CanDeleteAfspraak));
            }
        }

        /// <summary>
        /// Gets a value indicating whether <see cref="SelectedObject"/> is an lesinformatie Afspraak.
        /// </summary>
        public bool ToonAlsLes =>
            SelectedObject != null && (SelectedObject.Type == AfspraakType.PersonalResultsTest
            || SelectedObject.Type == AfspraakType.Stage || SelectedObject.Type == AfspraakType.SchoolExam
            || SelectedObject.Type == AfspraakType.Classes);

        /// <summary>
        /// Gets the text of the menu item of <see cref="StudiewijzerViewModel"/>.
        /// </summary>
        public string HuiswerkOfInformatie => ToonAlsLes ? "Huiswerk" : "Informatie";

        /// <summary>
        /// Gets a value indicating whether <see cref="SelectedObject"/> is an normal Afspraak.
        /// </summary>
        public bool ToonAlsAfspraak =>
            SelectedObject != null && (SelectedObject.Type == AfspraakType.AssignmentDeadline
                                       || SelectedObject.Type == AfspraakType.Blocked
                                       || SelectedObject.Type == AfspraakType.Appointment
                                       || SelectedObject.Type == AfspraakType.Association
                                       || SelectedObject.Type == AfspraakType.Holiday
                                       || SelectedObject.Type == AfspraakType.ObservationObserved
                                       || SelectedObject.Type == AfspraakType.ObservationObserver
                                       || SelectedObject.Type == AfspraakType.Group
                                       || SelectedObject.Type == AfspraakType.ModulosProposal);

        /// <summary>
        /// Gets a value indicating whether <see cref="SelectedObject"/> is an Roostervrij Afspraak.
        /// </summary>
        public bool ToonAlsRoostervrij =>
            SelectedObject != null && (SelectedObject.Type == AfspraakType.Free
                                       || SelectedObject.Type == AfspraakType.UsbEquipmentReservation
                                       || SelectedObject.Type == AfspraakType.CodaOvserStudent);

        /// <summary>
        /// Gets a value indicating whether <see cref="SelectedObject"/> is an maatregel Afspraak.
        /// </summary>
        public bool ToonAlsMaatregel => SelectedObject?.Type == AfspraakType.Maatregel;

        /// <summary>
        /// Gets a value indicating whether this instance can edit keuzewerktijd.
        /// </summary>
        /// <value><c>true</c> if this instance can edit keuzewerktijd; otherwise, <c>false</c>.</value>
        public bool KanKeuzeWerktijdWijzigen => IsConnected
                                                && this.userContextService.HasPrivilege(PrivilegeName.Rooster,
                                                    AccessType.Insert) && (SelectedObject?.HasKeuzewerktijd ?? false);

        #endregion

        #region Methods

        /// <summary>
        /// Recomputes all three rights from the current connection state, and each is false while
        /// offline. Unlike UpdateUIProperties, it also covers CanCreateAfspraak, which depends only
        /// on the Agenda insert privilege and not on the afspraak.
        /// </summary>
        public void ConnectedChanged()
        {
            CanDeleteAfspraak = IsConnected && KanAfspraakVerwijderen();
            CanEditAfspraak = IsConnected && KanAfspraakWijzigen();
            CanCreateAfspraak = IsConnected && HeeftAfspraakMakenRecht();
        }

        public override void CleanUp()
        {
            // Unsubscribe messages
            messengerService.Unsubscribe<AfsprakenProvider, MessageEventArgs<Afspraak>>(this,
                MessageType.AppointmentReplaced.ToString());
            // Each unsubscribe repeats the constructor's sender type, argument type and key, so
            // both handlers are detached before the base cleanup runs.
            messengerService.Unsubscribe<AfsprakenProvider, Afspraak>(this, MessageType.AppointmentUpdate.ToString());

            base.CleanUp();
        }

        /// <summary>
        /// Deletes this Afspraak.
        /// </summary>
        /// <returns>Task&lt;bool&gt;.</returns>
        public async Task<bool> Delete()
        {
            // The delete runs through ServiceCallHelper together with the dialog, account and
            // authentication services, for the current child person id from the user context. The
            // boolean it returns becomes the method result and decides whether DeleteCommand
            // navigates back.
            var success = await ServiceCallHelper.HandleProviderCallExceptions(
                afsprakenProvider.DeleteAfspraakAsync(SelectedObject,
                    userContextService.HuidigKindPersoonId), DialogService,
             UserAccountsProvider, AuthenticateService, this.userContextService);
            // Clearing the selection raises all of SelectedObject's dependent notifications, so
            // bound views stop showing the afspraak.
            SelectedObject = null;
            return success;
        }

        /// <summary>
        /// Initializes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Initialize(object parameter)
        {
            // The parameter must be a boxed (int, int) tuple of afspraak id and maatregel id;
            // anything else, including null, makes this unboxing cast throw. For example, (42, 0)
            // loads afspraak 42 and (0, 7) loads maatregel 7.
            var (id, mId) = ((int, int))parameter;
            LogTitle = "Afspraak";
            afspraakId = id;
            maatregelId = mId;
            // Earlier state is reset first so data from a previously shown afspraak is not left on
            // the page while the new one loads.
            SelectedObject = null;
            Keuzewerktijd = null;
            Opdracht = null;
            Studiewijzers.CleanUp();

            // Any afspraak id above zero wins, so a pair with both ids set loads the afspraak and
            // ignores maatregelId. Both lookups read only the cache, so SelectedObject can stay
            // null here until InitializeAsync fetches it.
            if (afspraakId > 0)
                SelectedObject = afsprakenProvider.GetAfspraakFromCache(id);
            else
                SelectedObject = afsprakenProvider.GetMaatregelFromCache(maatregelId);

            // The Opdracht is taken from cache only when the afspraak says it has one; otherwise
            // it stays null.
            if (SelectedObject != null && SelectedObject.HasOpdracht)
            {
                this.Opdracht = this.opdrachtenProvider.GetOpdrachtFromCache(SelectedObject.OpdrachtId);
            }

            if (SelectedObject != null && SelectedObject.Studiewijzers != null)
            {
                Studiewijzers.ReplaceRange(SelectedObject.Studiewijzers);
            }

            // Rights, derived UI flags and the page title are recomputed once the cached data is
            // in place.
            UpdateUIProperties();
        }

        /// <summary>
        /// Initializes the asynchronous.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>A task that represents the asynchronous operation.</returns>
        public override async Task InitializeAsync(object parameter)
        {
            //Refresh if the object is missing or outdated, or if the attachments of the appointment are not loaded yet
            if (ShouldRefresh(SelectedObject) || (SelectedObject != null && SelectedObject.HeeftBijlagen && !SelectedObject.Bijlagen.Any()))
            {
                // Afspraken are refetched by id through the provider with Source.Cache, while
                // maatregelen are only reread from cache. The error lambda returns the current
                // SelectedObject, so the assignment can keep what Initialize loaded.
                if (afspraakId > 0)
                    SelectedObject = await ServiceCallHelper.HandleProviderCallExceptions(
                        afsprakenProvider.GetAfspraakAsync(afspraakId, Source.Cache,
                        userContextService.HuidigKindPersoonId), DialogService,
                     UserAccountsProvider, AuthenticateService, userContextService, ex => SelectedObject);
                else
                    SelectedObject = afsprakenProvider.GetMaatregelFromCache(maatregelId);
            }

            // When SelectedObject is null, the null-conditional yields null and ?? false skips the
            // Opdracht step.
            if (SelectedObject?.HasOpdracht ?? false)
            {
                if (ShouldRefresh(this.Opdracht))
                {
                    // Fetched only when connected and the held Opdracht is missing or at least
                    // five minutes old. The error lambda returns the Opdracht already held.
                    this.Opdracht = await ServiceCallHelper.HandleProviderCallExceptions(
                           opdrachtenProvider.GetOpdrachtDetailAsync(userContextService.HuidigKindPersoonId,
                               SelectedObject.OpdrachtId, Source.Cache), DialogService,
                        UserAccountsProvider, AuthenticateService, userContextService, ex => this.Opdracht);
                }
            }

            // Studiewijzers are only retrieved when there is an internet connection
            if (IsConnected && SelectedObject != null)
            {
                // If the Studiewijzer doesn't exist or is more than 5 minutes older, it will get new Studiewijzers.
                if (SelectedObject.Studiewijzers == null || SelectedObject.Studiewijzers.Count == 0 ||
                    SelectedObject.Studiewijzers.Min(s => s.LastSynchronized).AddMinutes(REFFRESH_TIMEOUT) <= DateTime.Now)
                {
                    // Only gets Studiewijzers if it has Vakken, because otherwise Studiewijzers is empty.
                    if (SelectedObject.Vakken != null && SelectedObject.Vakken.Any())
                    {
                        // The error lambda yields a list of the Studiewijzers already shown.
                        var studiewijzers = await ServiceCallHelper.HandleProviderCallExceptions(
                            studiewijzersProvider.GetStudiewijzersByAfspraakIdAsync(userContextService.HuidigKindPersoonId, SelectedObject.AfspraakId), DialogService,
                         UserAccountsProvider, AuthenticateService, userContextService, ex => Studiewijzers.ToList());

                        // A non-null result refreshes both the bound collection and the afspraak's
                        // own list, so the afspraak's cached list matches what is displayed.
                        if (studiewijzers != null)
                        {
                            Studiewijzers.ReplaceRange(studiewijzers);
                            SelectedObject.Studiewijzers = studiewijzers;
                        }
                    }
                }
            }
            
            // Keuzewerktijd is loaded last because its rights check reads the SelectedObject
            // settled above. UpdateUIProperties then recomputes rights and the title from the
            // final state.
            await this.GetSetKeuzewerktijd();
            UpdateUIProperties();
        }

        private bool HeeftAfspraakMakenRecht()
        {
            // Creating depends only on the Agenda insert privilege, not on any afspraak, so it can
            // be true even when nothing is selected.
            return userContextService.HasPrivilege(PrivilegeName.Agenda, AccessType.Insert);
        }

        private bool KanAfspraakWijzigen()
        {
            // Editing needs the Agenda modify privilege and a selected afspraak that is personal
            // or a planning item; otherwise it yields false.
            return userContextService.HasPrivilege(PrivilegeName.Agenda, AccessType.Modify)
                && SelectedObject != null && (SelectedObject.IsPersoonlijk || SelectedObject.IsPlanning);
        }

        private bool KanAfspraakVerwijderen()
        {
            // Same rule as KanAfspraakWijzigen but with the Agenda delete privilege, so a null
            // SelectedObject also yields false.
            return userContextService.HasPrivilege(PrivilegeName.Agenda, AccessType.Delete)
                && SelectedObject != null && (SelectedObject.IsPersoonlijk || SelectedObject.IsPlanning);
        }

        /// <summary>
        /// Gets the keuzewerktijd from the server and sets it as Keuzewerktijd
        /// </summary>
        /// <returns>The keuzewertijd.</returns>
        private async Task GetSetKeuzewerktijd()
        {
            // KanKeuzeWerktijdWijzigen already requires a connection, the Rooster insert privilege
            // and HasKeuzewerktijd. Offline or without that right no fetch happens, and
            // Keuzewerktijd keeps its current value.
            if (this.SelectedObject != null && SelectedObject.HasKeuzewerktijd &&
                KanKeuzeWerktijdWijzigen)
            {
                // Cleared before the fetch so KeuzewerktijdOmschrijving shows "-" while waiting.
                // It also means the error lambda, which returns the current Keuzewerktijd, yields
                // null rather than an earlier value.
                Keuzewerktijd = null;
                // The period runs from the afspraak's Begin to its Einde and is what the provider
                // is queried with.
                var selectedPeriod = new Period(SelectedObject.Begin,
                    SelectedObject.Einde);
                Keuzewerktijd = await ServiceCallHelper.HandleProviderCallExceptions(keuzewerktijdProvider.GetKeuzewerktijdAsync(selectedPeriod, userContextService.HuidigKindPersoonId), DialogService,
                    UserAccountsProvider, AuthenticateService, userContextService, ex => Keuzewerktijd);

                if (Keuzewerktijd != null)
                {
                    // The fetched Keuzewerktijd is linked to the current afspraak by id before
                    // GotoKeuzewerktijd passes it to the Keuzewerktijd page.
                    Keuzewerktijd.AfspraakId = this.SelectedObject.AfspraakId;

                    RaisePropertyChanged(() => HasKeuzewerktijd);
                    RaisePropertyChanged(() => KanKeuzeWerktijdWijzigen);
                }

                RaisePropertyChanged(() => KeuzewerktijdOmschrijving);
            }
        }

        /// <summary>
        /// When a message is sent to change the Afspraak
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        private async void OnMessageReplace(AfsprakenProvider sender, MessageEventArgs<Afspraak> args)
        {
            // Swaps in the replacement afspraak and keeps afspraakId in step, so a later
            // InitializeAsync fetches by the new id.
            SelectedObject = args.ObjectNew;
            this.afspraakId = args.ObjectNew.AfspraakId;
            // Keuzewerktijd is refetched for the replacement afspraak before the title is reset.
            await GetSetKeuzewerktijd();
            SetPageTitle();
        }

        /// <summary>
        /// When a message is sent to update the Afspraak.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="args">Arguments.</param>
        private void OnMessageUpdate(AfsprakenProvider sender, Afspraak args)
        {
            // An update only swaps in the provided afspraak and resets the title; no provider call
            // is made.
            SelectedObject = args;
            SetPageTitle();
        }

        /// <summary>
        /// Determines whether this instance [can refresh] the specified object.
        /// </summary>
        /// <param name="obj">The object.</param>
        private bool ShouldRefresh(Api.Model.Base.BaseModel obj)
        {
            // Offline, nothing counts as stale, so callers keep whatever cached data they have.
            if (!IsConnected)
                return false;
            // When connected, a missing object always needs fetching.
            if (obj == null)
                return true;
            // Example: an object synchronized at 14:00 is kept at 14:04 and counts as stale from
            // 14:05 on.
            return obj.LastSynchronized.AddMinutes(REFFRESH_TIMEOUT) <= DateTime.Now;
        }

        /// <summary>
        /// Updates UI properties.
        /// </summary>
        private void UpdateUIProperties()
        {
            // Only edit and delete are recomputed here because they depend on the loaded afspraak;
            // CanCreateAfspraak is left to ConnectedChanged.
            CanEditAfspraak = IsConnected && KanAfspraakWijzigen();
            CanDeleteAfspraak = IsConnected && KanAfspraakVerwijderen();

            //UI ACTIONS
            RaisePropertyChanged(() => LastSynchronizedDisplay);
            // These getters have no change notification of their own, so they are announced after
            // each load. StudiewijzerTitels and HasStudiewijzers are not covered by the
            // SelectedObject setter.
            RaisePropertyChanged(() => CanGotoHuiswerk);
            RaisePropertyChanged(() => StudiewijzerTitels);
            RaisePropertyChanged(() => HasStudiewijzers);

            SetPageTitle();
        }

        /// <summary>
        /// Sets title of page based on the type of Afspraak
        /// </summary>
        private void SetPageTitle()
        {
            // With no afspraak, the title is emptied and no type check runs.
            if (SelectedObject == null)
            {
                PageTitle = "";
                return;
            }

            // The checks are not exclusive and run in order, so the last match wins: an afspraak
            // that is both personal and planning ends up titled Planning.
            if (ToonAlsAfspraak && SelectedObject.IsPersoonlijk)
            {
                PageTitle = "Persoonlijk";
            }
            if (ToonAlsAfspraak && SelectedObject.IsPlanning)
            {
                PageTitle = "Planning";
            }
            if (SelectedObject.Type == AfspraakType.Stage)
            {
                PageTitle = "Stage";
            }
            // ToonAlsLes, ToonAlsMaatregel and ToonAlsRoostervrij test disjoint sets of
            // AfspraakType values, so at most one of these last three blocks applies.
            if (ToonAlsLes)
            {
                PageTitle = "Lesinformatie";
            }
            if (ToonAlsMaatregel)
            {
                PageTitle = "Maatregel";
            }
            if (ToonAlsRoostervrij)
            {
                PageTitle = "Roostervrij";
            }
        }
        #endregion
    }
}
