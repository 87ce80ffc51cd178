/*
 * Holds one calendar day's appointments for display and turns pull-to-refresh and
 * detail-navigation requests into messenger messages instead of handling them itself. The parent
 * creates it with a date and then calls Initialize with a (list, timestamp) tuple. Initialize
 * fills the collection through FillAfspraken, which uses FilterCollectionVervallen to hide
 * overlapping cancelled appointments, and then sets LastRefreshed. Both commands send messages
 * with this instance as sender, and a subscriber such as AfsprakenViewModel reacts to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Enum;
using Magister.Api.Interface;
using Magister.Api.Model;
using Magister.Core.ObservableCollection;
using Magister.Core.ViewModels.Base;
using Prism.Navigation;
using Xamarin.Forms;
using DravaRel.Utils;

namespace Magister.Core.ViewModels
{
    public class AfsprakenDagViewModel : ExtendedBindableObject
    {
        // Identifiers for messages on the MessengerService
        public static readonly string MESSAGE_PULLED_TO_REFRESH = $"{nameof(AfsprakenDagViewModel)}.PulledToRefresh";
        public static readonly string MESSAGE_CONTINUE_TO_DETAIL = $"{nameof(AfsprakenDagViewModel)}.ContinueToDetail";

        private readonly IMessengerService messengerService;

        private Command pullToRefreshCommand;
        private Command gotoDetailCommand;

        private DateTime lastRefreshed;
        private DateTime date;
        private MagisterObservableCollection<AgendaItemViewModel> afspraken;
        private bool isPulledToRefresh;

        public DateTime LastRefreshed
        {
            get => lastRefreshed;
            set
            {
                if (lastRefreshed.Equals(value))
                {
                    return;
                }

                lastRefreshed = value;
                OnPropertyChanged(nameof(LastRefreshed));
            }
        }

        public DateTime Date
        {
            get => date;
            set
            {
                if (date.Equals(value))
                {
                    return;
                }

                date = value;
                OnPropertyChanged(nameof(Date));
            }
        }

        public MagisterObservableCollection<AgendaItemViewModel> Afspraken
        {
            get => afspraken;
            set
            {
                if (Equals(Afspraken, value))
                {
                    return;
                }

                afspraken = value;
                // NoData is derived from the collection, so it is raised whenever the collection
                // instance is swapped.
                OnPropertyChanged(nameof(NoData));
                OnPropertyChanged(nameof(Afspraken));
            }
        }

        public bool IsPulledToRefresh
        {
            get => isPulledToRefresh;
            set
            {
                if (isPulledToRefresh == value)
                {
                    return;
                }

                isPulledToRefresh = value;
                OnPropertyChanged(nameof(IsPulledToRefresh));
            }
        }

        public bool NoData => !Afspraken.Any();

        public Command PullToRefreshCommand => pullToRefreshCommand;

        public Command GotoDetailCommand => gotoDetailCommand;

        public AfsprakenDagViewModel(DateTime date, IMessengerService messengerService)
        {
            this.messengerService = messengerService ?? throw new ArgumentNullException(nameof(messengerService));

            Date = date;
            Afspraken = new MagisterObservableCollection<AgendaItemViewModel>();
            // MinValue marks the day as never refreshed, so MinValue plus any timeout is already
            // in the past and the day counts as stale.
            LastRefreshed = DateTime.MinValue;

            InitializeCommands();
        }

        public void Initialize(object parameter)
        {
            // The cast throws InvalidCastException unless the parameter is exactly a (List,
            // DateTime) tuple.
            var tuple = (ValueTuple<List<AgendaItemViewModel>, DateTime>) parameter;

            var afspraken = tuple.Item1;
            var refreshTime = tuple.Item2;

            FillAfspraken(afspraken);

            // The day takes the oldest LastSynchronized of its items, so it is only as fresh as
            // its least recent item: items synced at 09:00 and 09:30 give 09:00. The count is of
            // the unfiltered list, so items hidden later still take part.
            if (afspraken.Count > 0)
            {
                LastRefreshed = afspraken.Min(a => a.LastSynchronized);
            }
            else
            {
                LastRefreshed = refreshTime;
            }
        }

        private void InitializeCommands()
        {
            pullToRefreshCommand = new Command(() =>
            {
                try
                {
                    // Stuur het bericht zodat de ViewModel dit kon afhandelen
                    messengerService.Send(this, MESSAGE_PULLED_TO_REFRESH, Date);
                }
                finally
                {
                    // This runs in finally, so the flag is reset even if Send throws;
                    // ChangeCanExecute then re-evaluates CanPullToRefresh so the command is
                    // enabled again.
                    IsPulledToRefresh = false;
                    PullToRefreshCommand?.ChangeCanExecute();
                }
            }, () => CanPullToRefresh());

            // A parameter that is not an AgendaItemViewModel becomes null, and the can-execute
            // check then returns false.
            gotoDetailCommand = new Command(parameter =>
            {
                // Stuur het bericht zodat de hoofd-ViewModel dit kan afhandelen
                messengerService.Send(this, MESSAGE_CONTINUE_TO_DETAIL, parameter as AgendaItemViewModel);

                GotoDetailCommand?.ChangeCanExecute();
            }, parameter => CanContinueToAfspraakDetail(parameter as AgendaItemViewModel));
        }

        private bool CanPullToRefresh()
        {
            return !IsPulledToRefresh;
        }

        private bool CanContinueToAfspraakDetail(AgendaItemViewModel afspraak)
        {
            if (afspraak == null)
            {
                return false;
            }

            // A cancelled item is still opened if it has choice work time with status
            // "ingeschreven".
            var keuzeToets = afspraak.HasKeuzewerktijd &&
                             afspraak.KeuzewerktijdStatus == "ingeschreven" &&
                             afspraak.IsVervallen;
            var afspraakVervallen = !afspraak.IsVervallenLes && afspraak.Type != AfspraakType.Vervallen;

            // Either condition is enough to allow navigation to the detail page.
            return keuzeToets || afspraakVervallen;
        }

        private void FillAfspraken(List<AgendaItemViewModel> afsprakenViewModels)
        {
            // ReplaceRange swaps the contents in one go, sorted by Begin time. The collection
            // instance stays the same, so the Afspraken setter never fires and NoData has to be
            // raised by hand.
            Afspraken.ReplaceRange(FilterCollectionVervallen(afsprakenViewModels).OrderBy(a => a.Begin));

            RaisePropertyChanged(() => NoData);
        }


        /// <summary>
        /// Filtert Afspraken (AgendaItemViewModels) uit een verschillende lijst, die er overlappen
        /// Indien op deze specifieke afspraak een vervallingsmelding is gegeven, dan tonen we deze bij de afspraakLijst
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private List<AgendaItemViewModel> FilterCollectionVervallen(List<AgendaItemViewModel> input)
        {
            // Only items with exactly the same Begin and Einde end up in one group; items that
            // differ by one minute are not grouped.
            var groups = input.GroupBy(a => new ValueTuple<DateTime, DateTime>(a.Begin, a.Einde));

            foreach (var group in groups)
            {
                // Stap 1!
                // Als er in een groep een vervallen item is, en ook 1 niet vervallen is, wordt het
                // vervallen item op Hide gezet
                if (group.Count() <= 1) continue;
                if (group.Where(a => a.IsVervallen).Any())
                {
                    if (group.Where(a => !a.IsVervallen).Any())
                    {
                        foreach (var item in group)
                        {
                            if (!item.IsVervallen)
                            {
                                continue;
                            }

                            item.Hide = true;
                        }
                    }
                }

                // Groups that still have a non-cancelled item are done; only groups where every
                // item is cancelled go on.
                if (group.Where(a => !a.IsVervallen).Any())
                {
                    continue;
                }

                // In an all-cancelled group only the item with the highest AfspraakId stays
                // visible: for ids 5, 7 and 9 the reversed order is 9, 7, 5, so 9 gets Hide false
                // and 7 and 5 get Hide true.
                var alreadyVisible = false;
                var orderedByAfspraakId = group.OrderBy(a => a.AfspraakId);
                foreach (var item in orderedByAfspraakId.Reverse())
                {
                    item.Hide = alreadyVisible;

                    alreadyVisible = true;
                }
            }

            // GroupBy is deferred, so this enumerates the grouping again over the same item
            // objects and keeps the Hide flags set above. The order of the result follows the
            // groups, and FillAfspraken sorts it afterwards.
            return groups.SelectMany(x => x.ToList()).Where(a => !a.Hide).ToList();
        }


        public override string ToString()
        {
            // Debug text giving the item count and the refresh time.
            return $"{Afspraken.Count}, {LastRefreshed}";
        }

    }
}
