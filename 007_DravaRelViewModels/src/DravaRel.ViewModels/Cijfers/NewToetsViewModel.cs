/*
 * Backs a modal form that creates a new test or, when a Toets is passed in on navigation, a resit
 * for that test. Initialize loads a sorted list of lessons and the current lesson period. Edits to
 * the form's four user fields are tracked through the overridden OnPropertyChanged, and GoBack
 * uses that to decide whether cancelling needs confirmation. Save calls the model and then
 * navigates back with the created test and mode-specific parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Extensions;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.AppModel;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
	public class NewToetsViewModel : ViewModelBase, IModalViewModel
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isConnected;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isBusy;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Period _lesperiode;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ToetsType _toetsType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ReadOnlyObservableCollection<Les> _lessen;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Les _selectedLes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private DateTime _afnamedatum = AppDateTime.Now;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _title;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _userChangedInhoud;

		public NewToetsViewModel(IModel model, IServices services)
			: base(model, services)
		{
			// Exposes every defined ToetsType value as an immutable list.
			ToetsTypes = ((ToetsType[])Enum.GetValues(typeof(ToetsType))).Cast<ToetsType>().ToImmutableList();

			this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
		}

		#region Commands

		/// <summary>
		/// The can-execute check depends on IsBusy, which is why the IsBusy setter also raises a
		/// change for this command property.
		/// </summary>
		public ICommand CancelClickCommand => Commands.GetLogCommand(() => GoBack(), () => !IsBusy, nameof(CancelClickCommand));
		public ICommand SaveClickCommand => Commands.GetLogCommand(async () => await OnSaveClicked(), () => CanSaveToets, nameof(SaveClickCommand));

		#endregion
		#region Properties

		public bool IsConnected
		{
			get => _isConnected;
			internal set
			{
				if (_isConnected == value) return;
				_isConnected = value;
				OnPropertyChanged();
			}
		}
		public bool IsBusy
		{
			get => _isBusy;
			internal set
			{
				if (_isBusy == value) return;
				_isBusy = value;
				// Raising a change for the command property makes bindings read it again and
				// re-evaluate its !IsBusy condition.
				OnPropertyChanged(nameof(CancelClickCommand));
				OnPropertyChanged();
			}
		}
		public Period Lesperiode
		{
			get => _lesperiode;
			internal set
			{
				if (Equals(_lesperiode, value)) return;
				_lesperiode = value;
				OnPropertyChanged();
			}
		}

		public ImmutableList<ToetsType> ToetsTypes { get; }
		public ToetsType ToetsType
		{
			get => _toetsType;
			set
			{
				if (_toetsType == value) return;
				_toetsType = value;
				// Uses the event-args overload that this class redefines, so the change also sets
				// UserChangedInhoud. Calls that pass a string name bypass that.
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(ToetsType)));
			}
		}

		public ReadOnlyObservableCollection<Les> Lessen
		{
			get => _lessen;
			internal set
			{
				if (Equals(Lessen, value)) return;
				_lessen = value;
				OnPropertyChanged();
			}
		}

		public Les SelectedLes
		{
			get => _selectedLes;
			set
			{
				if (Equals(_selectedLes, value)) return;
				_selectedLes = value;
				// Title and SelectedLes feed CanSaveToets, so a change to either also re-raises
				// CanSaveToets and the save command.
				OnPropertyChanged(nameof(CanSaveToets));
				OnPropertyChanged(nameof(SaveClickCommand));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(SelectedLes)));
			}
		}
		public DateTime Afnamedatum
		{
			get => _afnamedatum;
			set
			{
				if (_afnamedatum == value) return;
				_afnamedatum = value;
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Afnamedatum)));
			}
		}

		public string Title
		{
			get => _title;
			set
			{
				if (string.Equals(_title, value, StringComparison.Ordinal)) return;
				_title = value;
				OnPropertyChanged(nameof(CanSaveToets));
				OnPropertyChanged(nameof(SaveClickCommand));
				OnPropertyChanged(new PropertyChangedEventArgs(nameof(Title)));
			}
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so a resit can always be saved. A new test needs a
		/// non-empty Title and a SelectedLes; for example, an empty Title without a Toets gives
		/// false.
		/// </summary>
		public bool CanSaveToets => IsHerkansing || !string.IsNullOrEmpty(Title) && SelectedLes != null;

		public bool IsHerkansing => Toets != null;

		public string PageTitle => IsHerkansing ? AppResources.NewHerkansingLabel : AppResources.NewTestLabel;

		internal bool UserChangedInhoud
		{
			get => _userChangedInhoud;
			set
			{
				if (_userChangedInhoud == value) return;
				_userChangedInhoud = value;
				OnPropertyChanged();
			}
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Toets _toets;
		/// <summary>
		/// Setting the test switches the form between new-test and resit mode, so every derived
		/// property is re-raised.
		/// </summary>
		internal Toets Toets
		{
			get => _toets;
			set
			{
				if (Equals(_toets, value)) return;
				_toets = value;
				OnPropertyChanged(nameof(IsHerkansing));
				OnPropertyChanged(nameof(CanSaveToets));
				OnPropertyChanged(nameof(SaveClickCommand));
				OnPropertyChanged(nameof(PageTitle));
				OnPropertyChanged();
			}
		}

		#endregion

		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			// A "toets" parameter puts the form into resit mode.
			if (parameters.TryGetValue("toets", out Toets toets))
			{
				Toets = toets;
			}

			// When the parameters contain "refresh", or Lessen is already loaded, initialization
			// just emits a single Unit.
			if (!parameters.ContainsKey("refresh"))
			{
				if (Lessen == null)
				{
					// Sorts ascending by DisplayValue. The thresholds (50 for sort, 25 for bind)
					// make large batches of changes become resets instead of individual moves.
					Model.Toetsen.Lessen
					     .ToObservableChangeSet()
					     .Sort(SortExpressionComparer<Les>.Ascending(les => les.DisplayValue), resetThreshold: 50)
					     .Bind(out var leslijst, 25)
					     .Subscribe()
					     .DisposeWith(Subscriptions);
					Lessen = leslijst;
					// Clears the edited flag so that loading the list does not count as a user
					// edit.
					UserChangedInhoud = false;

					// Completes once both the period lookup and the lesson refresh complete. The
					// stored period has its End moved one day earlier, and it is set on the main
					// thread.
					return Observable.Merge(Model.Schoolstructuur
					                             .GetLesperiode(AppDateTime.Now)
					                             .DoOnMainThread(lesperiode => Lesperiode = new Period(lesperiode.Begin, lesperiode.End.AddDays(-1)))
					                             .ToUnit(),
					                        Model.Toetsen.UpdateLessenAsync(false));
				}
			}

			return Observable.Return(Unit.Default);
		}

		public bool OnBackButtonPressed()
		{
			// The back press always goes through the cancel command. True is returned in every
			// case, including while busy, when the command is not run.
			if (CancelClickCommand.CanExecute(null))
			{
				CancelClickCommand.Execute(null);
			}

			return true;
		}

		/// <summary>
		/// Hides the base overload. Only event-args calls land here, and only those for Title,
		/// ToetsType, Afnamedatum or SelectedLes mark the form as edited, before the name is
		/// forwarded to the base.
		/// </summary>
		protected new void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs eventArgs)
		{
			if (eventArgs.PropertyName == nameof(Title)
			 || eventArgs.PropertyName == nameof(ToetsType)
			 || eventArgs.PropertyName == nameof(Afnamedatum)
			 || eventArgs.PropertyName == nameof(SelectedLes))
			{
				UserChangedInhoud = true;
			}
			base.OnPropertyChanged(eventArgs.PropertyName);
		}


		private async Task GoBack()
		{
			// Resits and unedited forms close at once; otherwise the user is asked first.
			bool goBack = IsHerkansing || !UserChangedInhoud;
			if (!goBack)
			{
				goBack = await UserAbortsChanges();
			}
			if (goBack)
			{
				await Services.UI.NavigationService.GoBackAsync(null, true, true);
			}
		}

		/// <summary>
		/// The dialog offers Yes and No, and GoBack leaves only when the result is true.
		/// </summary>
		private Task<bool> UserAbortsChanges() => Services.UI.DialogService.DisplayAlertAsync(() => AppResources.CancelChangesDialogTitle, null, () => AppResources.Yes, () => AppResources.No);

		private IObservable<Unit> OnSaveClicked()
		{
			KeyValuePair<string, object> navParam;
			// When offline, only the no-internet dialog is shown; nothing is saved and IsBusy is
			// left unchanged.
			if (!IsConnected)
			{
				return Services.UI.DialogService.ShowNoInternetDialog().ToObservable();
			}
			IsBusy = true;
			// A resit uses only Toets and Afnamedatum. ToetsType, SelectedLes and Title apply only
			// to a new test.
			var saving = IsHerkansing
				             ? Model.Toetsen.CreateHerkansing(Toets, Afnamedatum)
				             : Model.Toetsen.CreateToets(ToetsType, Afnamedatum, SelectedLes, Title);

			// A resit returns a snackbar message. A new test instead passes a "refresh" entry set
			// to false.
			navParam = IsHerkansing
				? new KeyValuePair<string, object>("showSnackbar",
				                                   new SnackbarData(AppResources.HerkansingCreated, Icons.CheckCircle, Colors.SuccessDefault))
				: new KeyValuePair<string, object>("refresh", false);

			// Each created test triggers navigation back carrying the test, "goBack" and the
			// chosen entry. IsBusy is reset on the main thread after completion or error, and
			// errors are handed to CatchDefaultOnError together with Services.
			return saving.SelectMany(toets => Services.UI.NavigationService
			                                          .GoBackAsync(new NavigationParameters
			                                                       {
				                                                       { "toets", toets },
				                                                       { "goBack", true },
				                                                       { navParam.Key, navParam.Value }
			                                                       }, true, true))
			             .ToUnit()
			             .FinallyOnMainThread(() => IsBusy = false)
			             .CatchDefaultOnError(Services);
		}
	}
}
