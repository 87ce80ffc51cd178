/*
 * Shows a grade overview: per subject the average and latest grade, split into periods that the
 * view pages through. RefreshDataAsync first fills the collection from the cache and then reloads
 * from the external source only when ShouldRefresh asks for it. FillCollection maps and sorts the
 * grades, and WerkUiBijAlsNodig then decides which UI signal to raise: "RebuildUI",
 * "RefreshListviewBindings" or "SetCurrentPage". A signal is raised at once while the page is
 * showing, or otherwise remembered in a flag. InitializeAsync refreshes, picks the period to open
 * on, and then replays the remembered flags, while OnHide stores the current page so
 * SetCijferPeriode can return to it.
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
    public class CijferOverzichtViewModel : ViewModelCollection<VakGemiddeldeEnLaatsteCijfer>, IInitializable
    {
        private const int REFRESH_TIMEOUT = 5;
        private readonly CijferProvider cijferProvider;
        private readonly IMessengerService messengerService;
        /// <summary>
        /// Set when the period list changed or came back empty while the page was hidden;
        /// InitializeAsync raises "RebuildUI" for it and clears it.
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// Set when the period count stayed the same while the page was hidden; InitializeAsync
        /// raises "RebuildUI" and then "SetCurrentPage" for it.
        /// </summary>
        private bool setCurrentPage;
        /// <summary>
        /// Set by the provider state-change message. It steers WerkUiBijAlsNodig to a bindings
        /// refresh, and it makes InitializeAsync reload once more.
        /// </summary>
        private bool providerNotification;
        /// <summary>
        /// Periods the provider reports as active; SetCijferPeriode falls back to the first of
        /// these when no stored page index fits.
        /// </summary>
        private List<CijferPeriode> actieveCijferPeriodes;
        /// <summary>
        /// Pending "RefreshListviewBindings" signal, kept for when the page is shown again.
        /// </summary>
        private bool refreshListviewBindings;
        private List<CijferPeriode> _cijferPeriodes;
        private int _currentPage;
        private int _actieveCijferPeriode;
        private bool _forewardnav;

        protected override string OriginId => typeof(CijferOverzichtViewModel).Name;

        public List<CijferPeriode> CijferPeriodes
        {
            get { return _cijferPeriodes; }
            set
            {
                // List<T> compares by reference here, so a new list with the same periods still
                // replaces the old one and raises the change.
                if (Equals(CijferPeriodes, value)) return;
                _cijferPeriodes = value;
                RaisePropertyChanged(nameof(CijferPeriodes));
            }
        }

        public int CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage == value) return;
                _currentPage = value;
                RaisePropertyChanged(nameof(CurrentPage));
            }
        }
        public int ActieveCijferPeriode
        {
            get { return _actieveCijferPeriode; }
            set
            {
                if (_actieveCijferPeriode == value) return;
                _actieveCijferPeriode = value;
                RaisePropertyChanged(nameof(ActieveCijferPeriode));
            }
        }
        public bool Forewardnav
        {
            get { return _forewardnav; }
            set
            {
                if (_forewardnav == value) return;
                _forewardnav = value;
                RaisePropertyChanged(nameof(Forewardnav));
            }
        }
        public ICommand GotoCijferPerVakCommand
        {
            get
            {
                // Built once on first access and reused; the tuple of title, subject id and period
                // matches what CijfersViewModel.Initialize unpacks.
                return _gotoCijferPerVakCommand ?? (_gotoCijferPerVakCommand = new Command<VakGemiddeldeEnLaatsteCijfer>((parameter) =>
                {
                    Forewardnav = true;
                    navigationService.NavigateToPageAsync(Pages.Cijfers, (parameter.Vak.Omschrijving, parameter.Vak.Id, parameter.CijferPeriode));
                }));
            }
        }

        private ICommand _gotoCijferPerVakCommand;

        public CijferOverzichtViewModel(CijferProvider cijferProvider, IMessengerService messengerService)
        {
            PageTitle = "Alle cijfers";

            this.cijferProvider = cijferProvider ?? throw new ArgumentNullException(nameof(cijferProvider));
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

            refreshTimeout = REFRESH_TIMEOUT;

            CijferPeriodes = new List<CijferPeriode>();

            // The handler only records the notification; the actual reload happens in
            // InitializeAsync.
            messengerService.Subscribe(this, MessageType.ProviderObjectStateChanged.ToString(),
                (CijferProvider sender, Cijfer bericht) =>
                {
                    providerNotification = true;
                });
        }

        public override async Task RefreshDataAsync()
        {
            try
            {
                // The cache is read first so the page has content before any network call.
                actieveCijferPeriodes = await cijferProvider.GetActieveCijferPeriodeAsync(UserContextService.HuidigKindPersoonId, Source.Cache);

                var result = await cijferProvider.GetLaaststeEnGemiddeldePerPeriodeAsync(UserContextService.HuidigKindPersoonId, Source.Cache);

                FillCollection(result);

                // On the external path NoData is set inside GetDataExternalAsync, so it is only
                // set here for the cache-only path.
                if (ShouldRefresh())
                {
                    await GetDataExternalAsync();
                }
                else
                {
                    NoData = Collection.Count == 0;
                }
            }
            catch (ProviderException e)
            {
                await dialogService.ShowAlertAsync(e.Message);
            }
            catch (Exception)
            {
                await dialogService.ShowAlertAsync();
            }
        }

        public override async Task GetDataExternalAsync()
        {
            var res = await TryApiCall(async () =>
            {
                actieveCijferPeriodes = await
                    cijferProvider.GetActieveCijferPeriodeAsync(UserContextService.HuidigKindPersoonId, Source.External);

                var result = await
                    cijferProvider.GetLaaststeEnGemiddeldePerPeriodeAsync(UserContextService.HuidigKindPersoonId, Source.External);

                FillCollection(result);
                NoData = Collection.Count == 0;
            });

            await HandleApiErrorResult(res);
        }

        private void FillCollection(List<Cijfer> cijfers)
        {
            var cijferMapper = new CijferListMapper();
            // Subjects appear in the order of their VolgNummer.
            var collectie = cijferMapper.Map(cijfers).OrderBy(vakGemiddeldeEnLaatsteCijfer => vakGemiddeldeEnLaatsteCijfer.Vak.VolgNummer);

            Collection.ReplaceRange(collectie);
            WerkUiBijAlsNodig(collectie);
        }

        private void WerkUiBijAlsNodig(IEnumerable<VakGemiddeldeEnLaatsteCijfer> collectie)
        {
            // Distinct periods in VolgNummer order. For example, grades in periods (2,"P2"),
            // (1,"P1") and (2,"P2") sort to P1, P2, P2, and grouping by Naam keeps the first of
            // each, giving [P1, P2].
            var periodeList =
                 collectie.OrderBy(cijfer => cijfer.CijferPeriode.VolgNummer)
                .GroupBy(cijfer => cijfer.CijferPeriode.Naam)
                .Select(grp => grp.First().CijferPeriode)
                .ToList();

            // With no periods the view is rebuilt, so an empty result still clears the pages.
            if (periodeList.Count == 0)
            {
                if (IsShowing)
                    RaisePropertyChanged("RebuildUI");
                else
                    isDirty = true;

                return;
            }

            // Only the count is compared, so renamed periods with the same count take the else
            // branch and keep the old list.
            if (periodeList.Count != CijferPeriodes.Count)
            {
                CijferPeriodes = periodeList;

                // During pull-to-refresh the new list is stored, but no rebuild is requested.
                if (!IsPulledToRefresh)
                {
                    if (IsShowing)
                        RaisePropertyChanged("RebuildUI");
                    else
                        isDirty = true;
                }
            }
            else
            {
                // Same period count after a pull or a provider change: only the list bindings need
                // refreshing, not the page layout.
                if (IsPulledToRefresh || providerNotification)
                {
                    if (IsShowing)
                        RaisePropertyChanged("RefreshListviewBindings");
                    else
                        refreshListviewBindings = true;

                    return;
                }

                if (!IsPulledToRefresh && CijferPeriodes != null && CijferPeriodes.Count > 0)
                {
                    if (IsShowing)
                        RaisePropertyChanged("SetCurrentPage");
                    else
                        setCurrentPage = true;
                }
            }
        }

        /// <summary>
        /// The stored page index wins when it is below the period count. With 3 periods, a stored
        /// index of 3 falls through to the active-period lookup. If there are no active periods,
        /// ActieveCijferPeriode keeps its value.
        /// </summary>
        private void SetCijferPeriode()
        {
            if (cijferProvider.GetLastVisitedCijferPeriode().HasValue)
            {
                if (cijferProvider.GetLastVisitedCijferPeriode().Value < CijferPeriodes.Count)
                {
                    ActieveCijferPeriode = cijferProvider.GetLastVisitedCijferPeriode().Value;
                    return;
                }
            }

            if (actieveCijferPeriodes?.Count() > 0)
            {
                // IndexOf yields -1 when no period has the VolgNummer of the first active period.
                ActieveCijferPeriode = CijferPeriodes.IndexOf(CijferPeriodes.FirstOrDefault(x => x.VolgNummer == actieveCijferPeriodes.First().VolgNummer));
            }
        }

        public override void OnHide()
        {
            // The page index is kept in the provider so SetCijferPeriode can restore it next time.
            cijferProvider.SetLastVisitedCijferPeriode(CurrentPage);
            base.OnHide();
        }

        public async Task InitializeAsync(object parameter)
        {
            // Must run before SetCijferPeriode, because that method needs CijferPeriodes filled.
            await RefreshDataAsync();
            SetCijferPeriode();

            if (isDirty)
            {
                RaisePropertyChanged("RebuildUI");
                isDirty = false;
            }

            if (setCurrentPage)
            {
                RaisePropertyChanged("RebuildUI");
                RaisePropertyChanged("SetCurrentPage");
                setCurrentPage = false;
            }

            if (providerNotification)
            {
                // This second refresh runs while providerNotification is still true, so
                // WerkUiBijAlsNodig takes the bindings branch; the flag is cleared afterwards.
                await RefreshDataAsync();
                providerNotification = false;
            }

            // Can have been set by the refresh just above if the page is not showing.
            if (refreshListviewBindings)
            {
                RaisePropertyChanged("RefreshListviewBindings");
                refreshListviewBindings = false;
                providerNotification = false;
            }
        }
    }
}
