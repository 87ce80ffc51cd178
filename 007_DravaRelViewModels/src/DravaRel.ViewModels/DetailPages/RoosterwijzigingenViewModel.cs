/*
 * Lists schedule changes for two business days: the current or next business day, and the one
 * found after it. Initialize turns the model's appointment groups into a DynamicData change set
 * and builds one pipeline per day. Each pipeline keeps only appointments whose WijzigingType is
 * not Ongewijzigd and wraps each of them. The merged result is bound to RoosterWijzigingen.
 * Selecting an appointment opens its detail page and marks the change as read, unless its type is
 * Uitval.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using Prism.Common;
using Prism.Navigation;

namespace DravaRel.ViewModels
{
    public class RoosterwijzigingenViewModel : ViewModelBase
    {
        private bool isBusy;

        private ReadOnlyObservableCollection<DayGroepBase<RoosterwijzigingAfspraak>> roosterWijzigingen;


        public RoosterwijzigingenViewModel(IModel model, IServices services) : base(model, services)
        {
        }

        public bool IsBusy
        {
            get => isBusy;
            internal set
            {
                if (isBusy == value) return;
                isBusy = value;
                OnPropertyChanged(nameof(AfspraakSelectedCommand));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        public ReadOnlyObservableCollection<DayGroepBase<RoosterwijzigingAfspraak>> RoosterWijzigingen
        {
            get => roosterWijzigingen;
            private set
            {
                if (Equals(RoosterWijzigingen, value)) return;
                roosterWijzigingen = value;
                OnPropertyChanged(nameof(RoosterWijzigingen));
            }
        }

        /// <summary>
        /// Disabled while a navigation is in progress and for appointments whose change type is
        /// Vervallen.
        /// </summary>
        public ICommand AfspraakSelectedCommand =>
            Commands.GetLogCommand<Afspraak>(
                async afspraak => { await NavigateToDetail(afspraak); },
                afspraak => !IsBusy && afspraak.WijzigingType != WijzigingType.Vervallen,
                nameof(AfspraakSelectedCommand));

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // The refresh value is read and discarded, so every call rebuilds the pipelines.
            parameters.TryGetValue("refresh", out bool _);

            var today = AppDateTime.Today.CurrentOrNextBusinessDay();
            // The second day starts from the day after the first and is moved forward in the same
            // way.
            var day2 = today.AddDays(1).CurrentOrNextBusinessDay();

            // Groups are keyed by their hash code.
            var observableChangeSet = Model.Afspraken.AfsprakenGroepen.ToObservableChangeSet(x => x.GetHashCode());

            var wijzigingenToday = Wijzigingen(observableChangeSet, today);
            var wijzigingen2 = Wijzigingen(observableChangeSet, day2);

            // Bind keeps the read-only collection in step with the merged change sets. DisposeMany
            // disposes items as they leave, and the subscription ends with Subscriptions.
            wijzigingenToday.Merge(wijzigingen2)
                .Bind(out var wijzigingen)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Subscriptions);

            RoosterWijzigingen = wijzigingen;

            return Observable.Return(Unit.Default);
        }

        /// <summary>
        /// Keeps the group for the given day, flattens it into appointments keyed by hash code,
        /// drops unchanged ones and wraps the rest. Grouping on the constant day yields at most one
        /// DayGroepBase per call.
        /// </summary>
        private static IObservable<IChangeSet<DayGroepBase<RoosterwijzigingAfspraak>, DateTime>> Wijzigingen(
            IObservable<IChangeSet<AfsprakenGroep, int>> source, DateTime day) =>
            source.Filter(g => g.Day == day)
                .TransformMany(g => g, a => a.GetHashCode())
                .Filter(a => a.WijzigingType != WijzigingType.Ongewijzigd)
                .Transform(a => new RoosterwijzigingAfspraak(a))
                .Group(_ => day)
                .Transform(DayGroepBase<RoosterwijzigingAfspraak>.FromGroup);

        /// <summary>
        /// For an Uitval appointment nothing is opened or marked, and IsBusy only toggles.
        /// Otherwise IsBusy stays true until the detail navigation completes.
        /// </summary>
        private async Task NavigateToDetail(Afspraak afspraak)
        {
            IsBusy = true;

            if (afspraak.Type != AfspraakType.Uitval)
            {
                var navigationParameters = new NavigationParameters
                {
                    {"afspraak", afspraak}
                };
                await Services.UI.NavigationService.NavigateAsync(
                    GetViewName<AfspraakDetailViewModel>(), navigationParameters);
                // Marks the change as read after the detail navigation has returned.
                Model.Afspraken.WijzigingGelezen(afspraak).SubscribeDefaultOnError(Services);
            }

            IsBusy = false;
        }
    }
}
