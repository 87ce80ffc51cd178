/*
 * Lists the grades of one subject in one period. Initialize unpacks the title, subject id and
 * period, fills the list from the cache and sets WasModified, so the InitializeAsync that follows
 * runs RefreshDataAsync. RefreshDataAsync loads from the provider when ShouldRefresh or a
 * pull-to-refresh asks for it, and otherwise reads the cache again. Provider state-change messages
 * replace matching grades in place. When the user stops interacting, new or changed grades are
 * passed to the provider to be marked as read.
 */
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Api.Providers;
using Magister.Api.Providers.Base;
using Magister.Core.Enums;
using Magister.Core.Interfaces;
using Magister.Core.Mapper;
using Magister.Core.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Magister.Core.ViewModels
{
    public class CijfersViewModel : ViewModelCollection<Cijfer>, IInitializable
    {
        int vakId;
        private const int REFRESH_TIMEOUT = 5;
        private readonly IMessengerService messengerService;
        private readonly CijferProvider cijferProvider;
        private CijferPeriode periode;

        protected override string OriginId => typeof(CijfersViewModel).Name;

        /// <summary>
        /// With no period set this yields "Periode ".
        /// </summary>
        public string PeriodeNaam{ get { return "Periode " + (periode == null ? "" : periode.Naam); } }

        public ICommand GotoCijferDetailCommand
        {
            get { return _gotoCijferDetailCommand ?? (_gotoCijferDetailCommand = new Command<Cijfer>((parameter) =>
            {
                // Average columns, and teacher or resit columns that have underlying columns, open
                // the related-columns page. Every other grade opens the single-grade detail with
                // (grade id, column id), which CijferViewModel unpacks.
                if ((parameter.CijferKolom.IsGemiddeldeKolom) || ((parameter.CijferKolom.IsDocentKolom || parameter.CijferKolom.IsHerkansingKolom) && parameter.CijferKolom.HeeftOnderliggendeKolommen))
                {
                    navigationService.NavigateToPageAsync(Pages.CijfersGerelateerdeKolommen,(parameter.CijferKolom.Id, parameter.DisplayDetailOmschrijving));
                }
                else
                {
                    navigationService.NavigateToPageAsync(Pages.CijferDetail, (parameter.Id, parameter.CijferKolom.Id));
                }
            }, parameter => parameter.IsDetailBeschikbaar)); }
        }

        private ICommand _gotoCijferDetailCommand;

        public CijfersViewModel(CijferProvider cijferProvider, IMessengerService messengerService)
        {
            PageTitle = String.Empty;

            this.cijferProvider = cijferProvider ?? throw new ArgumentNullException(nameof(cijferProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

            refreshTimeout = REFRESH_TIMEOUT;

            messengerService.Subscribe<CijferProvider, Cijfer>(this, MessageType.ProviderObjectStateChanged.ToString(), OnMessageObjectStateChanged);
        }

        public void OnMessageObjectStateChanged(CijferProvider sender, Cijfer args)
        {
            // The item with the same Id is swapped for the instance carried by the message.
            Collection.ReplaceObjectByFunc(item => item.Id == args.Id, args);
        }

        public override void OnShow()
        {
            base.OnShow();
        }

        public override void OnUserInteractionStopped()
        {
            // Snapshot of the new or changed grades at this moment, passed with OriginId so the
            // provider knows the source.
            var changed = Collection.Where(item => item.IsGewijzigd || item.IsNieuw).ToList();
            cijferProvider.SetCijfersOpGelezen(changed, OriginId);
        }

        private void FillCollection(List<Cijfer> cijfers)
        {
            // Ordered by CijferSortValue, with ties shown newest entry first.
            var collectie = cijfers.OrderBy(item => item.CijferSortValue).ThenByDescending(cijfer => cijfer.DatumIngevoerd);
            var l = collectie.ToList();

            Collection.ReplaceRange(l);

            // Cleared after every fill, so InitializeAsync only reloads right after Initialize has
            // set it.
            WasModified = false;
        }

        public override async Task RefreshDataAsync()
        {
            WasModified = false;

            if (ShouldRefresh() || IsPulledToRefresh)
            {
                var res = await TryApiCall(async () =>
                {
                    // Uses the periode stored by Initialize; before Initialize it is null.
                    var result = await cijferProvider.GetCijfersByVakEnPeriode(UserContextService.HuidigKindPersoonId, vakId, periode.Naam);

                    FillCollection(result);
                }, true);

                await HandleApiErrorResult(res);
            }
            else
            {
                var result = cijferProvider.GetCijfersByVakEnPeriodeFromCache(vakId, periode.Naam);
                FillCollection(result);
            }
        }

        public override async Task GetDataExternalAsync()
        {
            await RefreshDataAsync();
        }

        /// <summary>
        /// Offline never refreshes, and an empty list or any grade without extra info always does.
        /// Otherwise the oldest LastSynchronized decides: with a sync at 10:00 and a 5-minute
        /// timeout, the refresh is due from 10:05.
        /// </summary>
        protected override bool ShouldRefresh()
        {
            if (!IsConnected)
            {
                return false;
            }

            if (Collection.Count == 0)
            {
                return true;
            }

            var extraInfoObjects = Collection.Select(c => c.CijferExtraInfo);

            if (extraInfoObjects.Contains(null))
            {
                return true;
            }

            DateTime earliestExtraInfo = extraInfoObjects.Min(min => min.LastSynchronized);

            return earliestExtraInfo.AddMinutes(refreshTimeout) <= DateTime.Now;
        }

        public async Task InitializeAsync(object parameter)
        {
            if (WasModified)
            {
                await RefreshDataAsync();
            }
        }

        public void Initialize(object parameter)
        {
            // The parameter must be a (string, int, CijferPeriode) tuple, matching the one sent by
            // CijferOverzichtViewModel.
            base.Initialize(parameter);
            (string title, int vakId, CijferPeriode periode) tup = ((string, int, CijferPeriode))parameter;

            PageTitle = tup.title;
            LogTitle = "Cijfers";
            vakId = tup.vakId;
            periode = tup.periode;
            RaisePropertyChanged(nameof(PeriodeNaam));

            FillCollection(cijferProvider.GetCijfersByVakEnPeriodeFromCache(tup.vakId, tup.periode.Naam));

            WasModified = true;
        }
    }
}
