/*
 * Shows one appointment's homework and lets the user mark it done. Initialize puts the passed
 * Afspraak on screen at once, and InitializeAsync or RefreshDataAsync reloads it externally when
 * ShouldRefresh allows. HuiswerkAfronden sends the current Afgerond value through the provider.
 * The flags updating, externalGet, nogVerwerken and afgerond coordinate this with a running fetch,
 * so a completion made during a reload is kept and sent on the next call.
 */
using Magister.Api.Enum;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Interfaces;
using Magister.Core.Interfaces;
using Magister.Core.ViewModels.Base;
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Magister.Core.ViewModels
{
    public class HuiswerkViewModel : ViewModelDetail<Afspraak>, IInitializable
    {
        #region Properties

        protected override string OriginId
        {
            get { return typeof(HuiswerkViewModel).Name; }
        }

        public string HuiswerkGemaaktOp
        {
            get
            {
                // Null without an object. Otherwise gives the creation time in local time, with
                // weekday, day, month name and time, in the default thread culture.
                return SelectedObject?.TaakAangemaaktOp.ToLocalTime().ToString("dddd d MMMM HH:mm", CultureInfo.DefaultThreadCurrentCulture);
            }
        }

        public string HuiswerkGewijzigdOp
        {
            get
            {
                return SelectedObject?.TaakGewijzigdOp.ToLocalTime().ToString("dddd d MMMM HH:mm", CultureInfo.DefaultThreadCurrentCulture);
            }
        }

        public bool IsHuiswerkDatumsVisible
        {
            get
            {
                // True without an object, or when the creation date is anything other than
                // DateTime.MinValue.
                return SelectedObject?.TaakAangemaaktOp == null || SelectedObject?.TaakAangemaaktOp != DateTime.MinValue;
            }
        }

        public string DisplayAfrondenHuiswerk
        {
            get
            {
                // When the user may complete the item, the label text is returned instead of a
                // status sentence.
                if (CanAfrondenHuiswerk)
                    return "Afgerond";
                return SelectedObject == null || !SelectedObject.Afgerond
                    ? "Huiswerk is niet afgerond."
                    : "Huiswerk is afgerond.";
            }
        }
        #endregion

        #region Constructor

        private readonly IAfsprakenProvider afsprakenProvider;

        public HuiswerkViewModel(IAfsprakenProvider afsprakenProvider)
        {
            this.afsprakenProvider = afsprakenProvider ?? throw new ArgumentNullException();
            PageTitle = Resource.ViewResourceStrings.DETAILS;
        }

        #endregion

        public bool CanAfrondenHuiswerk
        {
            get
            {
                // Requires a connection, no save in progress, read-write HUISWERK privilege, an
                // object, and an InfoType accepted by AfspraakInfoTypeIsAfrondbaar.
                return IsConnected && !updating &&
                    UserContextService.HasPrivilege(DravaRel.Models.Entities.Accounts.PrivilegeName.HUISWERK, DravaRel.Models.Entities.Accounts.AccessType.RW) &&
                    SelectedObject != null && AfspraakInfoTypeIsAfrondbaar(SelectedObject.InfoType);
            }
        }

        public void HandleResult(Afspraak afspraak)
        {
            SelectedObject = afspraak;
        }

        protected void HandleUpdate(Afspraak afspraak)
        {
            SelectedObject = afspraak;
        }

        public override void SelectedObjectChanged()
        {
            base.SelectedObjectChanged();
            // Every displayed value derived from SelectedObject is announced here, since none of
            // them has its own backing field.
            RaisePropertyChanged(nameof(IsHuiswerkDatumsVisible));
            RaisePropertyChanged(nameof(HuiswerkGemaaktOp));
            RaisePropertyChanged(nameof(HuiswerkGewijzigdOp));
            RaisePropertyChanged(nameof(DisplayAfrondenHuiswerk));
            RaisePropertyChanged(nameof(CanAfrondenHuiswerk));
        }

        #region Huiswerk na api update

        /// <summary>
        /// nogVerwerken is set when a completion comes in during an external fetch, and afgerond
        /// holds the value to reapply on the next HuiswerkAfronden call. externalGet is true only
        /// while that fetch runs, and updating blocks re-entry.
        /// </summary>
        bool nogVerwerken;
        bool externalGet;
        bool afgerond;
        bool updating;
        private bool AfspraakInfoTypeIsAfrondbaar(InfoType infotype)
        {
            return (infotype == InfoType.Toets
                || infotype == InfoType.Huiswerk
                || infotype == InfoType.Mondeling
                || infotype == InfoType.Tentamen
                || infotype == InfoType.Proefwerk
                || infotype == InfoType.Repetitie);
        }
        public async Task HuiswerkAfronden()
        {
            // A call made while a save runs returns at once; each return below resets updating.
            if (updating)
                return;
            updating = true;
            LogCommand(nameof(HuiswerkAfronden));
            if (!IsConnected)
            {
                updating = false;
                return;
            }

            // During a fetch the value is only remembered, because the fetch's HandleResult
            // replaces SelectedObject with the server copy.
            if (externalGet)
            {
                nogVerwerken = true;
                afgerond = SelectedObject.Afgerond;
                updating = false;
                return;
            }

            if (nogVerwerken)
            {
                SelectedObject.Afgerond = afgerond;
                nogVerwerken = false;
            }

            var apiResult = await TryApiCall(async () =>
            {
                // The injected provider must be an AfsprakenProvider for this cast. Failures
                // inside TryApiCall reach HandleApiErrorResult.
                await ((AfsprakenProvider)afsprakenProvider).UpdateAfspraakAsync(SelectedObject, UserContextService.HuidigKindPersoonId);
                HandleUpdate(SelectedObject);
            }, false);
            await HandleApiErrorResult(apiResult);
            RaisePropertyChanged(nameof(DisplayAfrondenHuiswerk));
            updating = false;
        }
        #endregion

        #region Data Handling

        // Eigen aanroep van RefreshData.
        // Is aanwezig zodat de RefreshData-call ook van buiten de viewmodel heengeroepen kan worden.
        public override async Task RefreshDataAsync()
        {
            await InitializeAsync(SelectedObject);
        }

        public override async Task GetDataExternalAsync()
        {
            var apiResult = await TryApiCall(async () =>
            {
                // Reset in finally, so a failed fetch does not leave completions deferred.
                externalGet = true;
                try
                {
                    HandleResult(await afsprakenProvider.GetAfspraakAsync(SelectedObject.AfspraakId, Source.External, UserContextService.HuidigKindPersoonId));
                }
                finally
                {
                    externalGet = false;
                }
            }, false);
            await HandleApiErrorResult(apiResult);
        }

        #endregion

        #region IInitializable

        public async Task InitializeAsync(object parameter)
        {
            // Null or any non-Afspraak parameter throws, so RefreshDataAsync needs SelectedObject
            // to be set.
            if (!(parameter is Afspraak))
            {
                throw new ArgumentException();
            }
            var model = (Afspraak)parameter;
            if (ShouldRefresh(model))
                await GetDataExternalAsync();
        }

        public override void Initialize(object parameter)
        {
            base.Initialize(parameter);
            if (!(parameter is Afspraak))
            {
                throw new ArgumentException();
            }
            var model = (Afspraak)parameter;
            // Shows the passed object straight away, without waiting for an external fetch.
            HandleResult(model);
        }
        #endregion
    }
}
