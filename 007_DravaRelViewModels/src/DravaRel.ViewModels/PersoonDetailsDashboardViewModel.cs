/*
 * Shows a dashboard for one person, taken from the navigation parameters. Initialize sets the
 * title by whether that person is a Leerling and returns an observable that first loads the
 * person's details, then loads the stamklas (only for a Leerling) and today's appointments side by
 * side. The constructor watches Persoon and its AfsprakenVandaag, keeps only the appointments
 * running at the moment, and publishes the earliest one through HasCurrentAfspraak and NuLabel.
 * Both commands navigate to another view model with the same person, holding IsBusy true
 * meanwhile.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;
using static System.StringComparison;
using static DravaRel.ViewModels.Extensions.ViewModelExtensions;
using static DravaRel.ViewModels.Services.INavigationService;

namespace DravaRel.ViewModels
{
	public class PersoonDetailsDashboardViewModel : ViewModelBase
	{
		#region Construction

		public PersoonDetailsDashboardViewModel(IModel model, IServices services) : base(model, services)
		{
			// Every 10 seconds, re-evaluate which appointment is taking place now
			var spool = Observable.Interval(TimeSpan.FromSeconds(10)).StartWith(0)
				.Select(_ => (Func<Afspraak, bool>)(afspraak => afspraak.Period.IsNow));

			// Passing false skips the initial null value, which makes persoon! hold; Switch drops
			// the previous person's appointments when Persoon changes. Of the running ones the
			// earliest Begin wins, e.g. overlapping appointments starting at 9:00 and 9:30 give
			// the 9:00 one.
			var huidigeAfspraak = this.WhenValueChanged(x => x.Persoon, false)
				.Select(persoon => persoon!.AfsprakenVandaag.ToObservableChangeSet(x => x.GetHashCode()))
				.Switch().Filter(spool).ToCollection()
				.Select(afspraken => afspraken.OrderBy(a => a.Period.Begin).FirstOrDefault())
				.DoOnMainThread(afspraak => HasCurrentAfspraak = afspraak != null);

			// Null results are dropped, so NuLabel keeps its last text when nothing is running and
			// only HasCurrentAfspraak turns false. DistinctUntilChanged stops the label being
			// rebuilt on each tick for the same appointment.
			huidigeAfspraak.Where(afspraak => afspraak != null).DistinctUntilChanged()
				.Select(FormatNuLabel).Switch()
				.ObserveOn(RxApp.MainThreadScheduler).Subscribe(nuLabel => NuLabel = nuLabel).DisposeWith(Subscriptions);
		}
		#endregion

		#region Properties

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Persoon? _persoon;

		public Persoon? Persoon
		{
			get => _persoon;
			private set
			{
				if (Equals(_persoon, value)) return;
				_persoon = value;
				OnPropertyChanged();
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string? _nuLabel;

		public string? NuLabel
		{
			get => _nuLabel;
			internal set
			{
				if (string.Equals(_nuLabel, value, Ordinal)) return;
				_nuLabel = value;
				OnPropertyChanged();
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _hasCurrentAfspraak;

		public bool HasCurrentAfspraak
		{
			get => _hasCurrentAfspraak;
			private set
			{
				if (_hasCurrentAfspraak == value) return;
				_hasCurrentAfspraak = value;
				OnPropertyChanged();
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isBusy;

		public bool IsBusy
		{
			get => _isBusy;
			private set
			{
				if (_isBusy == value) return;
				_isBusy = value;
				OnPropertyChanged();
			}
		}

		public ICommand AgendaVandaagCommand => Commands.GetLogCommand(async () =>
		{
			await Navigate<PersoonAfsprakenViewModel>();
		});

		public ICommand ContactGegevensCommand => Commands.GetLogCommand(async () =>
		{
			await Navigate<PersoonContactgegevensViewModel>();
		});

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string? _title;

		public string? Title
		{
			get => _title;
			private set
			{
				if (string.Equals(_title, value, Ordinal)) return;
				_title = value;
				OnPropertyChanged();
			}
		}
		#endregion

		#region Methoda

		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			// The "deelnemer" key must match the one Navigate passes on.
			parameters.TryGetValue("deelnemer", out Persoon? persoon);
			// An already set Persoon is kept, so a later Initialize ignores the parameter; with
			// neither present it throws.
			Persoon ??= persoon ?? throw new ArgumentNullException(nameof(persoon));
			Title = Persoon is Leerling ? AppResources.StudentLabel : AppResources.EmployeeLabel;
			// The Concat factory defers stamklas and appointment loading until the details
			// observable completes.
			return Model.Personen.ExtendPersoonWithDetails(Persoon, false)
				.Concat(() => Observable.Merge(ExtendLeerlingWithStamklas(Persoon),
															 Model.Personen.ExtendPersoonWithAfsprakenForToday(Persoon, false)));
		}

		private static IObservable<string> FormatNuLabel(Afspraak afspraak)
		{
			// Use the onderwerp, or the vakken if the appointment is of type Toets
			var nu = afspraak.Type != AfspraakType.Toets ? afspraak.WhenValueChanged(a => a.Onderwerp)
				: afspraak.Vakken!.StringJoin(vak => vak.Omschrijving);

			var locaties = afspraak.Locaties!.StringJoin(locatie => locatie.CodeOrOmschrijving);

			// E.g. onderwerp "Wiskunde" with locations text "A1" gives "Wiskunde (A1)"; with blank
			// locations the subject alone, or "" when it is null.
			return Observable.CombineLatest(nu, locaties, (nu, locaties) => !string.IsNullOrWhiteSpace(locaties) ? $"{nu} ({locaties})" : nu ?? "");
		}

		private IObservable<Unit> ExtendLeerlingWithStamklas(Persoon persoon)
			=> Observable.If(() => persoon is Leerling, Model.Personen.ExtendLeerlingWithStamklas(persoon as Leerling, false));

		private async Task Navigate<T>() where T : ViewModelBase
		{
			IsBusy = true;
			await Services.UI.NavigationService.NavigateAsync(GetViewName<T>(), new NavigationParameters { { "deelnemer", Persoon } });
			IsBusy = false;
		}
		#endregion
	}
}
