/*
 * Shows the results of one Toets as a list of per-deelnemer view models, sorted by Achternaam and
 * then Roepnaam. Initialize takes the Toets from the navigation parameters, loads its koppelingen,
 * deelnemers and cijferteksten, fetches photos once the deelnemers are in, and then builds the
 * list. IsBusy, IsBusyRefreshing and IsConnected gate the three commands, so their setters also
 * raise change notices for the command properties that read them. Publishing refreshes the
 * deelnemers, asks for confirmation and a pincode, and only then publishes the Toets.
 */
using DynamicData;
using DynamicData.Binding;
using DynamicData.Kernel;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace DravaRel.ViewModels
{
	public class ToetsResultatenViewModel : ViewModelBase
	{
		public ToetsResultatenViewModel(IModel model, IServices services) : base(model, services)
		{
			this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
		}

		public Toets Toets
		{
			get => toets;
			private set
			{
				// Raises notices for both commands because each command's can-execute reads Toets.
				if (Equals(toets, value))
					return;

				toets = value;

				OnPropertyChanged(nameof(WijzigKolomCommand));
				OnPropertyChanged(nameof(PublishCommand));
				OnPropertyChanged(nameof(Toets));
			}
		}

		public ReadOnlyObservableCollection<ToetsResultaatViewModel> ToetsResultaten
		{
			get => toetsResultaten;
			internal set
			{
				if (Equals(ToetsResultaten, value))
					return;

				toetsResultaten = value;

				OnPropertyChanged(nameof(ToetsResultaten));
			}
		}

		public bool IsBusy
		{
			get => isBusy;
			private set
			{
				if (isBusy == value)
					return;

				isBusy = value;

				OnPropertyChanged(nameof(WijzigKolomCommand));
				OnPropertyChanged(nameof(PublishCommand));
				OnPropertyChanged(nameof(LeerlingSelectCommand));
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		public bool IsBusyRefreshing
		{
			get => isBusyRefreshing;
			set
			{
				if (isBusyRefreshing == value)
					return;

				isBusyRefreshing = value;

				OnPropertyChanged(nameof(WijzigKolomCommand));
				OnPropertyChanged(nameof(PublishCommand));
				OnPropertyChanged(nameof(LeerlingSelectCommand));
				OnPropertyChanged(nameof(IsBusyRefreshing));
			}
		}

		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			// The hint page opens only while the active account's HintTypesShown flags lack
			// ToetsResultaten.
			if (!Model.Accounts.ActiveUserAccount.HintTypesShown.HasFlag(HintTypesShown.ToetsResultaten))
				ShowHintPage();

			if (parameters.TryGetValue("toets", out Toets toets))
				Toets = toets;

			// hasRefresh is true whenever a "refresh" key is present, even if its value is false.
			var hasRefresh = parameters.TryGetValue("refresh", out bool refresh);

			// Loads only if a Toets is known and either one was passed just now or a refresh was
			// asked for. Coming back to the page with neither only returns a single Unit.
			if (Toets != null && (toets != null || hasRefresh))
			{
				// A second load while the first is still running is skipped, and a single Unit is
				// returned instead.
				if (!IsBusy)
				{
					// A refresh shows only IsBusyRefreshing, and a first load shows only IsBusy.
					IsBusy = !refresh;
					IsBusyRefreshing = refresh;

					// Defer reads Toets.Deelnemers when the photo request is subscribed, after the
					// deelnemers have loaded. Null entries are dropped, and the empty handlers
					// ignore both the result and any error.
					var getFotos = Observable.Defer(() => Model.Personen.ExtendPersonsWithFoto(Toets.Deelnemers
						.Cast<DravaRel.Models.Entities.Personen.Persoon>()
						.Where(leerling => leerling != null)
						.ToList(), false));

					var p = Model.Toetsen.ExtendToetsWithDeelnemers(Toets, refresh).FinallyOnMainThread(() => getFotos.Subscribe(_ => { }, _ => { }));
					var k = Model.Toetsen.ExtendToetsWithKoppelingen(Toets, refresh);
					var r = Model.Toetsen.ExtendToetsWithCijferTeksten(Toets, refresh);

					// Koppelingen and deelnemers load at the same time, and the cijferteksten
					// start only after both complete. The finally block runs on success and on
					// error, so the busy flags are always cleared.
					return k.Merge(p).Concat(r).FinallyOnMainThread(() =>
					{
						SetupToetsResultaten();

						IsBusy = false;
						IsBusyRefreshing = false;

						RaisePropertyChanged(() => PublishCommand);
					});
				}
			}

			return Observable.Return(Unit.Default);
		}

		private void SetupToetsResultaten()
		{
			// The list is built only once per view model; later loads keep the collection that is
			// already bound.
			if (ToetsResultaten == null)
			{
				// One cache keyed by GetHashCode is shared by every result view model.
				var koppelingenCache = Toets.Koppelingen.ToObservableChangeSet(x => x.GetHashCode()).AsObservableCache(true);

				// Setup up toetsResultaten
				Toets.Deelnemers.ToObservableChangeSet(x => x.GetHashCode())
							  .Transform(deelnemer => new ToetsResultaatViewModel(Toets, koppelingenCache, deelnemer))
							  .Sort(SortExpressionComparer<ToetsResultaatViewModel>.Ascending(_ => _.Deelnemer.Achternaam).ThenByAscending(_ => _.Deelnemer.Roepnaam))
							  .Bind(out var toetsResultaten)
							  .DisposeMany()
							  .Subscribe()
							  .DisposeWith(Subscriptions);

				ToetsResultaten = toetsResultaten;
			}
		}

		private Task OnLeerlingSelected(ToetsResultaatViewModel toetsResultaat)
		{
			return Services.UI.NavigationService.NavigateAsync(SimpleViewModelBase.GetViewName<ToetsResultaatInvoerenViewModel>(), new NavigationParameters { { "toetsResultaat", toetsResultaat } }, animated: true, useModalNavigation: true);
		}

		/// <summary>
		/// A result can be opened only when its koppeling has a Kolom.
		/// </summary>
		private bool CanExecuteLeerlingSelectCommand(ToetsResultaatViewModel toetsResultaat) => !IsBusy && !IsBusyRefreshing && toetsResultaat.Koppeling.Kolom != null;

		public bool IsConnected
		{
			get => isConnected;
			internal set
			{
				if (isConnected == value)
					return;

				isConnected = value;

				OnPropertyChanged(nameof(CanPullToRefresh));
				OnPropertyChanged(nameof(PublishCommand));
				OnPropertyChanged(nameof(IsConnected));
			}
		}

		public bool CanPullToRefresh => IsConnected;

		/// <summary>
		/// A null Toets counts as not allowing kolom changes.
		/// </summary>
		public ICommand WijzigKolomCommand => Commands.GetLogCommand(OnWijzigKolomClicked, () => !IsBusy && !IsBusyRefreshing && (Toets?.CanWijzigKolommen ?? false), nameof(WijzigKolomCommand));

		private IObservable<Unit> OnPubliceer() => Observable.Defer(() =>
		{
			// Setting IsBusy inside Defer makes it happen when the command runs, not when the
			// observable is built.
			IsBusy = true;

			// TakeLast(1) waits for the deelnemer refresh to finish. After that, losing the
			// connection, cancelling the dialog or failing authentication ends the chain quietly
			// without publishing. IsBusy is still cleared, and errors go to CatchDefaultOnError.
			return Model.Toetsen.ExtendToetsWithDeelnemers(Toets, true)
								.TakeLast(1)
								.Where(_ => IsConnected)
								.ObserveOn(RxApp.MainThreadScheduler)
								.SelectMany(async _ => await Services.UI.ShowDialog(PublicerenDialog()))
								.Where(dialogResult => dialogResult)
								.ObserveOn(RxApp.MainThreadScheduler)
								.SelectMany(a => Authenticate(AppResources.PublisherPincodeTitle))
								.Where(authenticateResult => authenticateResult)
								.SelectMany(a => Model.Toetsen.PublishToets(Toets))
								.FinallyOnMainThread(() =>
								{
									IsBusy = false;

									RaisePropertyChanged(() => PublishCommand);
								})
								.CatchDefaultOnError(Services);
		});

		private Dialog PublicerenDialog() => new Dialog(() => AppResources.ToetsPublishTitle, () => AppResources.ToetsPublishMessage, true);

		/// <summary>
		/// Observable.If checks IsGepubliceerd again when the command runs, so an already published
		/// Toets gives an empty sequence.
		/// </summary>
		public ICommand PublishCommand => Commands.GetLogCommand(() => Observable.If(() => Toets?.IsGepubliceerd == false, OnPubliceer()), () => !IsBusy && !IsBusyRefreshing && IsConnected && Toets?.IsGepubliceerd == false, nameof(PublishCommand));

		public ICommand LeerlingSelectCommand => Commands.GetLogCommand<ToetsResultaatViewModel>(toetsResultaat => OnLeerlingSelected(toetsResultaat), toetsResultaat => CanExecuteLeerlingSelectCommand(toetsResultaat), nameof(LeerlingSelectCommand));

		/// <summary>
		/// The multi-study handler is passed in the first and third positions and the single-study
		/// handler in the second. If no task comes back, a completed task is awaited instead.
		/// </summary>
		private async Task OnWijzigKolomClicked() => await Toets.CheckKoppelingStatus(
			NavigateMeerdereStudies(Toets),
			NavigateEnkeleStudie(Toets),
			NavigateMeerdereStudies(Toets)).ValueOr(() => Task.CompletedTask);

		private Func<Koppeling, Task> NavigateEnkeleStudie(Toets toets) => koppeling => NavigateEnkeleStudie(toets, koppeling);
		private Task NavigateEnkeleStudie(Toets toets, Koppeling koppeling) => Navigate<ToetsKoppelenStudieViewModel>(toets, koppeling);

		/// <summary>
		/// Exactly one koppeling goes straight to the single-study page with that koppeling; zero
		/// or several open ToetsKoppelenViewModel without one.
		/// </summary>
		private Func<System.Collections.Generic.IList<Koppeling>, Task> NavigateMeerdereStudies(Toets toets) => koppelingen =>
			koppelingen.Count == 1
			? NavigateEnkeleStudie(toets, koppelingen.Single())
			: Navigate<ToetsKoppelenViewModel>(toets);

		private Task Navigate<T>(Toets toets, Koppeling koppeling = null) where T : ViewModelBase
		{
			var parameters = new NavigationParameters
			{
				{ "toets", toets }
			};

			if (koppeling != null)
				parameters.Add("koppeling", koppeling);

			// Only ToetsKoppelenViewModel is prefixed with "NavigationPage/", so it opens inside
			// its own navigation page.
			var viewName = typeof(T) == typeof(ToetsKoppelenViewModel) ? $"NavigationPage/{GetViewName<T>()}" : GetViewName<T>();

			return Services.UI.NavigationService.NavigateAsync(viewName, parameters, animated: true, useModalNavigation: true);
		}

		private void ShowHintPage()
		{
			// The subscription is not stored. Navigation starts 313 ms after subscribing, on the
			// main thread scheduler.
			Observable.FromAsync(() => Services.UI.NavigationService.NavigateAsync(GetViewName<FirstTimeHereViewModel>(), null, animated: true, useModalNavigation: true), RxApp.MainThreadScheduler).DelaySubscription(TimeSpan.FromMilliseconds(313), RxApp.MainThreadScheduler)
				  .Subscribe();
		}

		private Toets toets;
		private ReadOnlyObservableCollection<ToetsResultaatViewModel> toetsResultaten;
		private bool isBusy;
		private bool isBusyRefreshing;
		private bool isConnected;
	}
}
