/*
 * Shows, for the test passed in as the "toets" navigation parameter, one child view model per
 * study and tracks whether every Koppeling has a Kolom. Initialize builds the Studies list from
 * the test's Studies and watches each Koppeling's Kolom, which keeps AllStudiesGekoppeld current
 * and sets kolommenChanged. The Done command stays disabled until all links have a Kolom.
 * Selecting a study navigates to ToetsKoppelenStudieViewModel. Done and Cancel both navigate back
 * and pass kolommenChanged as "refresh", but only Done also passes the test and asks for
 * auto-navigation.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;

namespace DravaRel.ViewModels
{
	public class ToetsKoppelenViewModel : ViewModelBase
	{
		#region Fields
		private Toets toets;
		/// <summary>
		/// Becomes true only after a Kolom changes once the screen is open, and then stays true; it
		/// is sent as "refresh" when navigating back.
		/// </summary>
		private bool kolommenChanged;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ReadOnlyObservableCollection<ToetsKoppelingViewModel> studies;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool allStudiesGekoppeld = false;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool isConnected = false;
		#endregion

		#region Constructors
		public ToetsKoppelenViewModel(IModel model, IServices services)
			: base(model, services)
		{
			this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
		}
		#endregion

		#region Properties
		public ReadOnlyObservableCollection<ToetsKoppelingViewModel> Studies
		{
			get => studies;

			internal set
			{
				if (object.Equals(Studies, value))
					return;

				studies = value;
				OnPropertyChanged(nameof(Studies));
			}
		}

		public ICommand StudieSelectedCommand => Commands.GetLogCommand<ToetsKoppelingViewModel>(SelectKoppeling, null, nameof(StudieSelectedCommand));

		public ICommand ModalBackCommand => Commands.GetLogCommand(Cancel, null, nameof(ModalBackCommand));

		/// <summary>
		/// The can-execute check reads IsReady, so the command is only enabled once every Koppeling
		/// has a Kolom.
		/// </summary>
		public ICommand ModalDoneCommand => Commands.GetLogCommand(Done, () => IsReady, nameof(ModalDoneCommand));

		public bool AllStudiesGekoppeld
		{
			get => allStudiesGekoppeld;

			internal set
			{
				if (allStudiesGekoppeld == value)
					return;

				allStudiesGekoppeld = value;
				// IsReady is derived from this field, so it is raised too; ModalDoneCommand is
				// raised so bindings fetch the command again and re-evaluate its can-execute.
				OnPropertyChanged(nameof(IsReady));
				OnPropertyChanged(nameof(ModalDoneCommand));
				OnPropertyChanged(nameof(AllStudiesGekoppeld));
			}
		}

		public bool IsReady => AllStudiesGekoppeld;

		public bool IsConnected
		{
			get => isConnected;

			internal set
			{
				if (isConnected == value)
					return;

				isConnected = value;
				OnPropertyChanged(nameof(IsConnected));
			}
		}
		#endregion

		#region Methods
		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			// Without a "toets" parameter nothing is wired up and Studies stays null, yet
			// Initialize still completes with a single Unit.
			if (parameters.TryGetValue("toets", out Toets toets))
			{
				this.toets = toets;

				// DisposeMany disposes each child view model when it leaves the set or when
				// Subscriptions is disposed, which ends the child's own subscriptions.
				toets.Studies
					.Connect()
					.Transform(studie => new ToetsKoppelingViewModel(toets, studie))
					.Bind(out var boundStudies)
					.DisposeMany()
					.Subscribe()
						.DisposeWith(Subscriptions);

				Studies = boundStudies;

				var collectionChanged = toets.Koppelingen
					.ToObservableChangeSet()
					.ObserveOn(RxApp.MainThreadScheduler);

				// Initial values are reported here, so the flag is computed as soon as Initialize
				// runs. Each change re-checks every link; for example, three links with one null
				// Kolom give false.
				collectionChanged
					.WhenPropertyChanged(it => it.Kolom)
					.Subscribe(_ => AllStudiesGekoppeld = toets.Koppelingen.All(x => x.Kolom != null))
						.DisposeWith(Subscriptions);

				// Initial values are suppressed, so just opening the screen does not request a
				// refresh.
				collectionChanged
					.WhenPropertyChanged(it => it.Kolom, notifyOnInitialValue: false)
					.Subscribe(_ => kolommenChanged = true)
						.DisposeWith(Subscriptions);
			}

			return Observable.Return(Unit.Default);
		}

		private Task SelectKoppeling(ToetsKoppelingViewModel vm)
		{
			// Passes "refresh" as false because opening a study's detail changes nothing yet.
			return Services.UI.NavigationService.NavigateAsync(SimpleViewModelBase.GetViewName<ToetsKoppelenStudieViewModel>(), new NavigationParameters
			{
				{ nameof(toets), toets },
				{ "koppeling", vm.Koppeling },
				{ "refresh", false }
			}, false, true);
		}

		private Task Done()
		{
			return Services.UI.NavigationService.GoBackAsync(new NavigationParameters
			{
				{ nameof(toets), toets },
				{ "refresh", kolommenChanged },
				{ "autoNavigate", true }
			}, true, true);
		}

		private Task Cancel()
		{
			return Services.UI.NavigationService.GoBackAsync(new NavigationParameters
			{
				{ "refresh", kolommenChanged }
			}, true, true);
		}
		#endregion
	}
}
