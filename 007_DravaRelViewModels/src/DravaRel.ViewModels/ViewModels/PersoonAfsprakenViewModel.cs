/*
 * Shows one person's appointments for today. Initialize takes the person and an optional refresh
 * flag from the navigation parameters and asks the model to load today's appointments onto that
 * person. When loading ends, whether it succeeds or fails, it re-raises HasAfspraken on the main
 * thread and clears the pull-to-refresh flag. Day and HasAfspraken are computed on each read, so
 * the view only sees new values when their change notifications are raised explicitly.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Services;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using static DravaRel.ViewModels.Commands;

namespace DravaRel.ViewModels
{
    public class PersoonAfsprakenViewModel : ViewModelBase
    {
        private Persoon _persoon;
        private bool _isPulledToRefreshing;

        public PersoonAfsprakenViewModel(IModel model, IServices services) : base(model, services)
        {
        }

        public bool IsPulledToRefreshing
        {
            get => _isPulledToRefreshing;
            private set
            {
                if (_isPulledToRefreshing == value) return;
                _isPulledToRefreshing = value;
                OnPropertyChanged();
            }
        }

        public Persoon Persoon
        {
            get => _persoon;
            private set
            {
                // A new person also re-raises HasAfspraken and AfspraakSelectedCommand, because
                // both are derived from the person.
                if (Equals(_persoon, value)) return;
                _persoon = value;
                OnPropertyChanged(nameof(HasAfspraken));
                OnPropertyChanged(nameof(AfspraakSelectedCommand));
                OnPropertyChanged();
            }
        }

        public DateTime Day => AppDateTime.Today;

        /// <summary>
        /// True only when today's list holds at least one appointment whose type is not
        /// Roostervrij. A null person gives a null result, which the == true comparison turns into
        /// false.
        /// </summary>
        public bool HasAfspraken => Persoon?.AfsprakenVandaag.Any(a => a.Type != AfspraakType.Roostervrij) == true;

        public ICommand AfspraakSelectedCommand => GetLogCommand(() =>
        {
            return System.Threading.Tasks.Task.CompletedTask;
        }, null, "PersoonZoekenAfspraakDetail" + Persoon?.GetType().Name);

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // A missing "refresh" parameter and one set to false both mean a normal load.
            var isRefreshing = parameters.TryGetValue("refresh", out bool value) && value;
            _ = parameters.TryGetValue("deelnemer", out Persoon persoon);
            // A person already assigned wins over the parameter, so a later refresh navigation
            // without "deelnemer" keeps the current person. The method throws only when neither
            // exists.
            Persoon = Persoon ?? persoon ?? throw new ArgumentNullException(nameof(persoon));
            IsPulledToRefreshing = isRefreshing;

            RaisePropertyChanged(() => Day);
            return Model.Personen.ExtendPersoonWithAfsprakenForToday(
                    Persoon,
                    isRefreshing)
                    .FinallyOnMainThread(() =>
                    {
                        // HasAfspraken depends on appointments filled in by the model call, so it
                        // is re-raised after that call ends rather than when the person is set.
                        RaisePropertyChanged(() => HasAfspraken);
                        IsPulledToRefreshing = false;
                    });
        }
    }
}
