/*
 * Manages a student's enrollment in one keuzewerktijd slot. Initialize receives the slot with a
 * flag, records the starting choice, and locks the other choices when the slot cannot change.
 * Selecting a choice clears all choices and toggles the tapped one. Save then deletes the old
 * enrollment, posts the new one and reloads the slot through Initialize. After a successful save,
 * VerwerkInschrijvingInCache replaces the old appointment with the chosen one or a placeholder,
 * and REPLACE messages keep the slot's AfspraakId in step.
 */
using Acr.UserDialogs;
using Magister.Api;
using Magister.Api.Enum;
using Magister.Api.EventArgs;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using DravaRel.Models.Entities.Accounts;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using DravaRel.Utils;

namespace Magister.Core.ViewModels
{
    public class KeuzewerktijdViewModel : ViewModelDetail<Keuzewerktijd>, IInitializable
    {
        #region Properties

        protected override string OriginId
        {
            get { return typeof(KeuzewerktijdViewModel).Name; }
        }
        public bool IsIngeschreven
        {
            get
            {
                // False without an object, so bindings can read it before Initialize runs.
                return SelectedObject != null && SelectedObject.IsIngeschreven;
            }            
        }
        #endregion

        #region Commands


        public Command SelectKeuzeCommand
        {
            get
            {
                return new Command<object>((object keuze) => {
                    // The command parameter must be a KeuzewerktijdKeuze; the cast throws
                    // otherwise.
                    SelectKeuze((KeuzewerktijdKeuze)keuze);
                });
            }
        }

        public Command GotoKeuzewerktijdInhoud
        {
            get
            {
                return new Command<object>(async (object keuze) => {
                    // Passes the tapped choice to the KeuzewerktijdInhoud page, whose Initialize
                    // requires a KeuzewerktijdKeuze.
                    await navigationService.NavigateToPageAsync(Enums.Pages.KeuzewerktijdInhoud, keuze, false);
                });
            }
        }


        public Command AnnulerenCommand
        {
            get
            {
                return new Command(async () =>
                {
                    bool canDismissAtOnce;

                    // An unmodified screen closes at once. Otherwise the user must confirm, and
                    // answering no keeps the screen open.
                    canDismissAtOnce = !WasModified;
                    if (!canDismissAtOnce)
                    {
                        canDismissAtOnce = await UserDialogs.Instance.ConfirmAsync("Scherm verlaten?", "Keuze niet opgeslagen", "Ja", "Nee");
                    }

                    if (canDismissAtOnce)
                    {
                        await navigationService.NavigateBackAsync();
                    }
                });
            }
        }

        public Command UitschrijvenCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Once the first selected choice passes the checks in SelectKeuze,
                    // AlleUitschrijven clears every choice, so the rest of the loop finds none
                    // selected.
                    foreach (var keuze in SelectedObject.Keuzes)
                    {
                        if (keuze.Selected)
                        {
                            SelectKeuze(keuze);
                        }
                    }
                    // Set even when SelectKeuze changed nothing, so AnnulerenCommand asks for
                    // confirmation afterwards.
                    WasModified = true;
                });
            }
        }

        bool canInschrijven;
        public bool CanInschrijven 
        {
            get
            {
                return canInschrijven;
            }
            private set
            {
                if (canInschrijven == value)
                    return;
                canInschrijven = value;
                RaisePropertyChanged(nameof(CanInschrijven));
            }
        }
        #endregion

        #region Timer refresh Header

        /// <summary>
        /// The constructor copies this into the base refreshTimeout.
        /// </summary>
        const int REFRESH_TIMEOUT = 0;

        #endregion

        #region Constructor

        readonly IAfsprakenProvider afsprakenProvider;
        readonly IKeuzewerktijdProvider keuzewerktijdProvider;
        readonly IMessengerService messengerService;

        /// <summary>
        /// The slot's AfspraakId as passed to Initialize, or 0 when Initialize was forced. Save
        /// treats a positive value as an enrollment to delete when there is no InitialKeuze.
        /// VerwerkInschrijvingInCache compares the selected choice's Id against it.
        /// </summary>
        int initialAfspraakId;
        public KeuzewerktijdViewModel(KeuzewerktijdProvider keuzewerktijdProvider, IAfsprakenProvider afsprakenProvider, IMessengerService messengerService)
        {
            PageTitle = "Keuzewerktijd";

            // Service injection check
            this.keuzewerktijdProvider = keuzewerktijdProvider ?? throw new ArgumentNullException(nameof(keuzewerktijdProvider));
            this.afsprakenProvider = afsprakenProvider ?? throw new ArgumentNullException(nameof(afsprakenProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

            // Timer Settings
            refreshTimeout = KeuzewerktijdViewModel.REFRESH_TIMEOUT;

            // REPLACE messages carry the new appointment; CleanUp removes this subscription.
            messengerService.Subscribe<AfsprakenProvider, MessageEventArgs<Afspraak>>(this, MessageType.REPLACE.ToString(), OnMessageReplace);
        }

        public void CleanUp()
        {
            messengerService.Unsubscribe<AfsprakenProvider, MessageEventArgs<Afspraak>>(this, MessageType.REPLACE.ToString());
        }

        #endregion

        #region Data Handling

        public async Task<bool> Save()
        {
            bool succeed = true;
            var apiResult = await TryApiCall(async () =>
            {
                // Nothing is sent unless the user changed something, the device is online and the
                // slot allows enrollment. The reload below runs in every case.
                if (WasModified && IsConnected && SelectedObject.MagInschrijven)
                {
                    // The previous enrollment is deleted first, by its InitialKeuze id or else by
                    // initialAfspraakId. A false result makes Save return false even if the post
                    // then succeeds.
                    if (SelectedObject.InitialKeuze != null || initialAfspraakId > 0)
                    {
                        int idKeuzeVanaf = SelectedObject.InitialKeuze != null ? SelectedObject.InitialKeuze.Id : initialAfspraakId;
                        succeed = await keuzewerktijdProvider.DeleteInschrijvingAsync(idKeuzeVanaf, UserContextService.HuidigKindPersoonId, OriginId);
                    }

                    if (SelectedObject.Keuze != null && SelectedObject != null)
                    {
                        // The returned choice becomes the new InitialKeuze; a null reply counts as
                        // failure.
                        KeuzewerktijdKeuze keuze = await keuzewerktijdProvider.PostInschrijvingAsync(SelectedObject.Keuze, UserContextService.HuidigKindPersoonId, OriginId);
                        if (keuze != null)
                        {
                            SelectedObject.InitialKeuze = keuze;
                        }
                        else
                        {
                            succeed = false;
                        }
                    }
                }
                Period period = new Period(SelectedObject.Begin, SelectedObject.Einde);
                var newSelectedObject = await keuzewerktijdProvider.GetKeuzewerktijdAsync(period, UserContextService.HuidigKindPersoonId);
                // Reloads the slot for the same period and runs it through Initialize with the
                // forced flag false. That resets WasModified, InitialKeuze and initialAfspraakId,
                // and recomputes the locks on the fresh object.
                Initialize((newSelectedObject, false));
            }, false);
            await HandleApiErrorResult(apiResult);
            return succeed;
        }
        #endregion

        #region Handling

        public override void SelectedObjectChanged()
        {
            // Both hooks compute the same value, so enrollment follows changes to either the
            // connection or the object.
            CanInschrijven = IsConnected && KanKWTInschrijven();
        }

        public override void ConnectedChanged()
        {
            CanInschrijven = IsConnected && KanKWTInschrijven();
        }

        /// <summary>
        /// Blocks overlapping selections while the save from an earlier tap is still running; the
        /// finally block releases it even when Save or the cache update throws.
        /// </summary>
        bool busyKeuzeMaken;
        public async void SelectKeuze(KeuzewerktijdKeuze keuze)
        {
            if (!busyKeuzeMaken)
            {
                try
                {
                    busyKeuzeMaken = true;

                    if (SelectedObject.KanInschrijven && keuze.CanSelect)
                    {
                        // Captured before Save, because Save replaces SelectedObject and its
                        // InitialKeuze. Falls back to the slot's AfspraakId when there was no
                        // enrollment.
                        var oldId = SelectedObject?.InitialKeuze?.Id ?? SelectedObject.AfspraakId;

                        // Example: tapping the selected choice gives false, so every choice ends
                        // unselected and the save drops the enrollment. Tapping another choice
                        // gives true, so only that one ends selected.
                        var nieuwWaarde = !keuze.Selected;
                        AlleUitschrijven();
                        keuze.Selected = nieuwWaarde;
                        WasModified = true;
                        if (await Save())
                        {
                            // The cached appointment is swapped only after a successful save.
                            await VerwerkInschrijvingInCache(oldId);
                        }
                        RaisePropertyChanged(nameof(IsIngeschreven));
                    }
                }
                finally
                {
                    busyKeuzeMaken = false;
                }
            }
        }

        private async Task VerwerkInschrijvingInCache(int oldId)
        {
            // After Save this is the reloaded slot, not the one the tap started from.
            var oldSelectedObject = SelectedObject;
            if (oldSelectedObject == null)
            {
                return;
            }

            var apiResult = await TryApiCall(async () =>
            {
                int idAfspraakVanaf = oldId;
                int idAfspraakNaar;
                // Kijk, heb je een keuzewerktijdkeuze geselecteerd, dan is dat de nieuwe afspraak
                // Anders is het de placeholder...
                if (SelectedObject.Keuze != null && SelectedObject.Keuze.Id != initialAfspraakId)
                {
                    idAfspraakNaar = SelectedObject.Keuze.Id;
                }
                else
                {
                    // placeholder!
                    var ph = await afsprakenProvider.GetPlaceHolderAfspraakKWTByPeriodExternalAsync(new Period(SelectedObject.Begin, SelectedObject.Einde), UserContextService.HuidigKindPersoonId);
                    idAfspraakNaar = ph.AfspraakId;
                }

                // Moves from the appointment recorded before the save (oldId) to the chosen
                // target.
                await afsprakenProvider.ReplaceAfspraakKWTAsync(idAfspraakVanaf, idAfspraakNaar, UserContextService.HuidigKindPersoonId);
            }, false);
            await HandleApiErrorResult(apiResult);
        }

        private void OnMessageReplace(AfsprakenProvider sender, Api.Enum.MessageEventArgs<Afspraak> args)
        {
            // Keeps the slot's AfspraakId in step with the replacement, so the next SelectKeuze
            // falls back to the current appointment. SelectedObject must be set when the message
            // arrives.
            SelectedObject.AfspraakId = args.ObjectNew.AfspraakId;
        }

        private bool KanKWTInschrijven()
        {
            // Read-only KEUZEWERKTIJD privilege is enough here. SelectKeuze also requires
            // KanInschrijven on the slot and CanSelect on the choice.
            return UserContextService.HasPrivilege(PrivilegeName.KEUZEWERKTIJD, AccessType.RO) && SelectedObject != null;
        }

        private void AlleUitschrijven()
        {
            foreach (var keuze in SelectedObject.Keuzes)
            {
                keuze.Selected = false;
            }
        }

        public override Task GetDataExternalAsync()
        {
            // Data arrives only through Initialize and Save, so the load hooks complete
            // immediately.
            return Task.FromResult(0);
        }

        public override Task RefreshDataAsync()
        {
            return Task.FromResult(0);
        }

        public Task InitializeAsync(object parameter)
        {
            return Task.FromResult(0);
        }

        public void Initialize(object parameter)
        {
            (Keuzewerktijd, bool) paramTuple = ((Keuzewerktijd, bool))parameter;

            Keuzewerktijd instance = paramTuple.Item1;
            bool isForced = paramTuple.Item2;

            WasModified = false;
            SelectedObject = instance;
            // When forced, this becomes 0, so Save deletes only by InitialKeuze.
            initialAfspraakId = isForced ? 0 : instance.AfspraakId;
            // Marks the enrollment that existed on load; Save deletes it before posting a new one.
            SelectedObject.InitialKeuze = SelectedObject.Keuze;

            // Other choices are locked when the current choice is VOLZET, the slot has already
            // begun in local time, or MagInschrijven is false. CanSelect of the current choice is
            // left untouched.
            if ((SelectedObject.Keuze != null && SelectedObject.Keuze.Status == KeuzewerktijdStatus.VOLZET) || SelectedObject.Begin.ToLocalTime() <= DateTime.Now || !SelectedObject.MagInschrijven)
            {
                foreach (var keuze in SelectedObject.Keuzes)
                {
                    if (keuze != SelectedObject.Keuze)
                    {
                        keuze.CanSelect = false;
                    }
                }
            }
        }
        #endregion
    }
}
