/*
 * Reports the current child as sick for today or tomorrow. Initialize turns a date into the
 * allowed days and lists them by enum name. VerstuurZiekMeldingCommand is enabled only when online
 * with at least one allowed day. It asks the user to confirm, parses the chosen name back to
 * ZiekMeldenDag and posts the absence. The service's reply then leads either to a phone call or
 * alert with the returned number and message, or to a resync of the absence data, and the page
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Magister.Api.EventArgs;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Enum;
using Magister.Core.Helper;
using Magister.Core.Interfaces;
using Magister.Core.ObservableCollection;
using Magister.Core.Resource;
using Magister.Core.ViewModels.Base;
using Plugin.Messaging;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class ZiekMeldenViewModel : BaseViewModel
    {
        #region Properties

        private readonly IAbsentieProvider absentieProvider;
        private readonly IUserContextService userContextService;
        private readonly IPhoneCallTask phoneCallTask;
        private readonly IPermissions permissionsService;

        public MagisterObservableCollection<string> MogelijkeDataItems
        {
            get => _mogelijkeDataItems;
            set
            {
                if (Equals(MogelijkeDataItems, value)) return;
                _mogelijkeDataItems = value;
                OnPropertyChanged(nameof(MogelijkeDataItems));
            }
        }

        public string Opmerking
        {
            get => _opmerking;
            set
            {
                if (string.Equals(_opmerking, value, StringComparison.Ordinal)) return;
                _opmerking = value;
                OnPropertyChanged(nameof(Opmerking));
            }
        }

        public string SelectedData
        {
            get => _selectedData;
            set
            {
                if (string.Equals(_selectedData, value, StringComparison.Ordinal)) return;
                _selectedData = value;
                OnPropertyChanged(nameof(SelectedData));
            }
        }

        public bool CanZiekMelden
        {
            get => _canZiekMelden;
            set
            {
                if (_canZiekMelden == value) return;
                _canZiekMelden = value;
                // Raises a change for VerstuurZiekMeldingCommand, whose getter builds a new
                // Command, so a binding picks up the new guard result.
                OnPropertyChanged(nameof(VerstuurZiekMeldingCommand));
                OnPropertyChanged(nameof(CanZiekMelden));
            }
        }

        internal string GetBevestigingMeldingTekst()
        {
            // SelectedData is lowercased: with Vandaag selected, the question ends in voor
            // vandaag?
            return $"Wilt u {userContextService.RoepnaamKind} ziek melden voor {SelectedData.ToLower()}?";
        }

        #endregion

        #region Commands


        public Command AnnulerenCommand
        {
            get
            {
                return new Command(() =>
                {
                    NavigationService.NavigateBackAsync();
                });
            }
        }

        public Command VerstuurZiekMeldingCommand
        {
            get
            {
                // A new Command on each read, guarded by CanSendZiekMelden.
                return new Command(async () =>
                {
                    await VerstuurZiekMelding();
                }, CanSendZiekMelden);
            }
        }

        #endregion

        #region Fields

        private MagisterObservableCollection<string> _mogelijkeDataItems;

        private string _opmerking;

        private string _selectedData;

        private bool _canZiekMelden;

        #endregion

        #region Constructors


        public ZiekMeldenViewModel(IAbsentieProvider absentieProvider, IUserContextService userContextService, IPhoneCallTask phoneCallTask, IPermissions permissionsService)
        {
            this.absentieProvider = absentieProvider ?? throw new ArgumentNullException();
            this.userContextService = userContextService ?? throw new ArgumentNullException();
            this.phoneCallTask = phoneCallTask ?? throw new ArgumentNullException();
            this.permissionsService = permissionsService ?? throw new ArgumentNullException();

            PageTitle = "Ziek";
            MogelijkeDataItems = new MagisterObservableCollection<string>();
        }

        #endregion

        #region Magister.Core.ViewModels.Base overrides

        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);

            var date = DateTime.Today;
            // Without a parameter today is used. A parameter must be a boxed DateTime; any other
            // value makes the cast throw.
            if (parameter != null)
            {
                date = (DateTime)parameter;
            }

            var mogelijkeData = GetMogelijkeData(date);

            // The send command is enabled only when at least one day is allowed.
            CanZiekMelden = mogelijkeData.Any();

            // Each allowed day is listed by its enum name. Only a Saturday leaves the list empty,
            // and then one placeholder text is shown instead.
            MogelijkeDataItems.AddRange(mogelijkeData.Select(i => i.ToString()).DefaultIfEmpty("Zaterdag ziek melden niet mogelijk"));

            // Preselects the first entry, which is the placeholder when no day is allowed.
            SelectedData = MogelijkeDataItems.FirstOrDefault();
        }

        #endregion

        #region Interal methods
        internal async Task VerstuurZiekMelding()
        {
            LogCommand("VerstuurZiekMeldingCommand");

            var confirmZiekMelden = await DialogService.ShowDialogAsync("Ziek melden", GetBevestigingMeldingTekst());

            if (confirmZiekMelden)
            {
                LogDialogResult("Akkoord");

                // The chosen text is an enum name added by Initialize, so Enum.Parse maps it back.
                // The placeholder only appears when CanZiekMelden is false, which disables the
                // command.
                var ziekMeldenDag = (ZiekMeldenDag)System.Enum.Parse(typeof(ZiekMeldenDag), SelectedData);
                // The period is computed relative to DateTime.Now at send time, not the date given
                // to Initialize.
                var ziekMeldPeriodeUTC = new PeriodUTC(ZiekMeldenDagExt.ToPeriod(ziekMeldenDag, DateTime.Now));

                var telefoonNummerResult = await ServiceCallHelper.HandleProviderCallExceptions(absentieProvider.PostAbsentieMelding(userContextService.HuidigKindPersoonId, ziekMeldPeriodeUTC, Opmerking), DialogService, UserAccountsProvider, AuthenticateService, userContextService);

                // With a usable number, the user is offered a call or shown the reply's message.
                // Otherwise the absence data for the period is synchronized from the web service
                // and saved.
                if (IsValideTelefoonNummer(telefoonNummerResult.Nummer))
                {
                    // The call dialog is shown only when the device can place calls; if it cannot,
                    // or the user cancels, the message is shown as an alert.
                    var belSchool = phoneCallTask.CanMakePhoneCall;
                    if (belSchool)
                    {
                        belSchool = await DialogService.ShowDialogAsync(ViewModelResourceStrings.DIALOG_TITLE_ZIEKMELDEN, telefoonNummerResult.Bericht, "Bel", "Annuleren");
                    }

                    if (belSchool)
                    {
                        await BelSchool(telefoonNummerResult.Nummer);
                    }
                    else
                    {
                        await DialogService.ShowAlertAsync(ViewModelResourceStrings.DIALOG_TITLE_ZIEKMELDEN, telefoonNummerResult.Bericht);
                    }
                }
                else
                {
                    await absentieProvider.Synchronize(ziekMeldPeriodeUTC, Api.Enum.SaveCacheMethod.FromWebserviceAndSave, userContextService.HuidigKindPersoonId, userContextService.AccountId);
                }
                // Runs after either branch, so a confirmed report closes the page.
                await NavigationService.NavigateBackAsync();
            }
            else
            {
                LogDialogResult("Annuleren");
            }
        }

        internal List<ZiekMeldenDag> GetMogelijkeData(DateTime date)
        {
            var ziekMeldenMogelijkeDagen = new List<ZiekMeldenDag>();

            // DayOfWeek runs from Sunday 0 to Saturday 6, so these ranges hold. Monday gives
            // Vandaag and Morgen, Friday only Vandaag, Sunday only Morgen and Saturday nothing.
            if (date.DayOfWeek >= DayOfWeek.Monday && date.DayOfWeek <= DayOfWeek.Friday)
                ziekMeldenMogelijkeDagen.Add(ZiekMeldenDag.Vandaag);

            if (date.DayOfWeek == DayOfWeek.Sunday ||
                (date.DayOfWeek >= DayOfWeek.Monday && date.DayOfWeek <= DayOfWeek.Thursday))
                ziekMeldenMogelijkeDagen.Add(ZiekMeldenDag.Morgen);

            return ziekMeldenMogelijkeDagen;
        }

        #endregion

        #region Private methods

        private bool IsValideTelefoonNummer(string nummer)
        {
            // For example, 12345 passes, while 1234 or whitespace does not.
            return !string.IsNullOrWhiteSpace(nummer) && nummer.Length > 4;
        }
        private async Task BelSchool(string telefoonNummer)
        {
            if (string.IsNullOrWhiteSpace(telefoonNummer))
            {
                return;
            }
            // Dials only when the helper reports the phone permission as granted.
            if (await Helper.PermissionHelper.CheckAndAskDevicePermissionAsync(Permission.Phone, permissionsService, DialogService))
            {
                phoneCallTask.MakePhoneCall(telefoonNummer);
            }
        }

        #endregion

        #region Guards

        private bool CanSendZiekMelden()
        {
            // Requires both a connection and an allowed day.
            return IsConnected && CanZiekMelden;
        }

        #endregion
    }
}
