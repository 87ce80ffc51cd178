/*
 * Modal editor for an appointment's task: it reads the appointment from navigation parameters,
 * offers every TaakType except AT as a choice, tracks edits to the type and the content, and
 * either saves through Model.Afspraken.UpdateTaak or closes. UpdateInhoud is set from outside and
 * awaited before every save or close decision, so that any update it makes to Inhoud is counted.
 * IsBusy, IsConnected and Afspraak gate the commands, and their setters also raise notifications
 * for computed properties and commands that depend on them. The back button goes through the
 * cancel command, which asks for confirmation when there are unsaved changes.
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Models;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Extensions;
using DravaRel.Utils;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using ReactiveUI;
using Prism.Common;
using Prism.Navigation;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
	public class HuiswerkViewModel : ViewModelBase, IModalViewModel
	{
		/// <summary>
		/// Snapshot of ProcessedHtml taken on the main thread after Initialize. UserChangedInhoud
		/// compares Inhoud with this snapshot, not with the stored task text.
		/// </summary>
		private string originalParsedHuiswerkInhoud;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Afspraak _afspraak;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ImmutableList<TaakType> _taakTypes;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TaakType _toetsvorm;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _processedHtml;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _inhoud;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Func<Task> _updateInhoud;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isBusy;
		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _isConnected;

		public HuiswerkViewModel(IModel model, Services.IServices services)
			: base(model, services)
		{
			this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
		}
		
		public Afspraak Afspraak
		{
			get => _afspraak;
			private set
			{
				if (Equals(_afspraak, value)) return;
				_afspraak = value;
				// SaveClickCommand is rebuilt on every get and its CanExecute reads
				// CanUpdateAfspraak, so bindings must fetch it again when the appointment changes.
				OnPropertyChanged(nameof(UserMadeChanges));
				OnPropertyChanged(nameof(CanUpdateAfspraak));
				OnPropertyChanged(nameof(SaveClickCommand));
				OnPropertyChanged();
			}
		}

		public int SelectedTestIndex
		{
			// Gives -1 when Toetsvorm is not in the list, and 0 only when TaakTypes is null.
			get => TaakTypes?.IndexOf(Toetsvorm) ?? 0;
			set
			{
				// A negative index, such as -1 from a picker with nothing selected, leaves
				// Toetsvorm unchanged and only raises the notification.
				if (SelectedTestIndex == value) return;
				if (TaakTypes != null && value >= 0)
				{
					Toetsvorm = TaakTypes[value];
				}
				OnPropertyChanged();
			}
		}

		public ImmutableList<TaakType> TaakTypes
		{
			get => _taakTypes;
			internal set
			{
				// ImmutableList uses reference equality, so a new list with the same items still
				// counts as a change.
				if (Equals(TaakTypes, value)) return;
				_taakTypes = value;
				OnPropertyChanged(nameof(SelectedTestIndex));
				OnPropertyChanged();
			}
		}

		public TaakType Toetsvorm
		{
			get => _toetsvorm;
			internal set
			{
				if (_toetsvorm == value) return;
				_toetsvorm = value;
				OnPropertyChanged(nameof(SelectedTestIndex));
				OnPropertyChanged(nameof(UserMadeChanges));
				OnPropertyChanged();
			}
		}
		
		public string Inhoud
		{
			get => _inhoud;
			set
			{
				if (string.Equals(_inhoud, value, StringComparison.Ordinal)) return;
				_inhoud = value;
				OnPropertyChanged(nameof(UserMadeChanges));
				OnPropertyChanged();
			}
		}
		
		public string ProcessedHtml
		{
			get => _processedHtml;
			set
			{
				if (string.Equals(_processedHtml, value, StringComparison.Ordinal)) return;
				_processedHtml = value;
				OnPropertyChanged();
			}
		}

		public Func<Task> UpdateInhoud
		{
			get => _updateInhoud;
			set
			{
				if (Equals(UpdateInhoud, value)) return;
				_updateInhoud = value;
				OnPropertyChanged();
			}
		}

		public bool UserMadeChanges => UserChangedInhoud() || UserChangedToetsVorm();

		/// <summary>
		/// Each get calls GetLogCommand again, so the property notifications raised from IsBusy
		/// make bindings pick up a command with the current CanExecute.
		/// </summary>
		public System.Windows.Input.ICommand CancelClickCommand =>
			Commands.GetLogCommand(
				async () => await GoBack(false),
				() => !IsBusy
				);

		public System.Windows.Input.ICommand SaveClickCommand =>
			Commands.GetLogCommand(
				async () => await OnSaveClicked(),
				() => CanUpdateAfspraak
				);
		
		/// <summary>
		/// Saving needs a loaded appointment that is not IsVerantwoord, a connection, and no
		/// running operation.
		/// </summary>
		public bool CanUpdateAfspraak => !IsBusy && IsConnected && Afspraak != null && !Afspraak.IsVerantwoord;
		
		public bool IsBusy
		{
			get => _isBusy;
			internal set
			{
				if (_isBusy == value) return;
				_isBusy = value;
				OnPropertyChanged(nameof(CancelClickCommand));
				OnPropertyChanged(nameof(CanUpdateAfspraak));
				OnPropertyChanged(nameof(SaveClickCommand));
				OnPropertyChanged();
			}
		}
		
		public bool IsConnected
		{
			get => _isConnected;
			internal set
			{
				if (_isConnected == value) return;
				_isConnected = value;
				OnPropertyChanged(nameof(CanUpdateAfspraak));
				OnPropertyChanged(nameof(SaveClickCommand));
				OnPropertyChanged();
			}
		}

		public override IObservable<System.Reactive.Unit> Initialize(INavigationParameters parameters)
		{
			if (parameters.TryGetValue("afspraak", out Afspraak afspraak))
			{
				Afspraak = afspraak;
				// Distinct removes duplicate values that GetValues returns for enum members
				// sharing one value, and AT is left out of the choices.
				TaakTypes = Enum.GetValues(typeof(TaakType)).Cast<TaakType>().Distinct()
					.Where(tt => tt != TaakType.AT)
					.ToImmutableList();
				// A missing task falls back to enum value 0, and a stored AT is shown as H because
				// AT cannot be selected.
				Toetsvorm = Afspraak?.Huiswerk?.Type ?? 0;
				if (Toetsvorm == TaakType.AT)
				{
					Toetsvorm = TaakType.H;
				}
				
				Inhoud = Afspraak?.Huiswerk?.Inhoud ?? string.Empty;

				// The snapshot is queued on the main thread rather than taken inline, so it holds
				// ProcessedHtml as it stands when the queued action runs.
				Device.BeginInvokeOnMainThread(() =>
				{
					originalParsedHuiswerkInhoud = ProcessedHtml;
				});
				
				//Hack to trigger RaisePropertyChanged..
				RaisePropertyChanged(() => SelectedTestIndex);
			}
			
			return Observable.Return(System.Reactive.Unit.Default);
		}

		/// <summary>
		/// Always returns true, so the back press counts as handled even while busy, when nothing
		/// runs.
		/// </summary>
		public bool OnBackButtonPressed()
		{
			if (CancelClickCommand.CanExecute(null))
			{
				CancelClickCommand.Execute(null);
			}
			return true;
		}

		/// <summary>
		/// IsBusy disables cancel and save while this runs, and the finally block clears it even if
		/// UpdateInhoud or navigation throws.
		/// </summary>
		private async Task GoBack(bool force = false)
		{
			IsBusy = true;
			try
			{
				await UpdateInhoud();
				bool shouldCloseView;
				if (force || !UserMadeChanges)
				{
					shouldCloseView = true;
				}
				else
				{
					// Yes in the dialog closes the view and discards the edits, and No keeps it
					// open.
					shouldCloseView = await UserAbortsChanges();
				}

				if (shouldCloseView)
				{
					await Services.UI.NavigationService.GoBackAsync(useModalNavigation: true);
				}
			}
			finally
			{
				IsBusy = false;
			}
		}

		private async Task OnSaveClicked()
		{
			IsBusy = true;
			
			await UpdateInhoud();

			// Types other than H and AT need content. If sanitizing leaves only whitespace, an
			// alert is shown and the view stays open.
			if (TestHasNoInhoud())
			{
				await TestRequiresInhoud();
				IsBusy = false;
				return;
			}
			
			// goBack is passed to the page being returned to.
			var navParams = new NavigationParameters
			{
				{"goBack", true}
			};

			if (UserMadeChanges)
			{
				// IsBusy is cleared on the main thread when the update ends, and the last callback
				// navigates back. Errors go to the default handler of SubscribeDefaultOnError.
				Model.Afspraken.UpdateTaak(Afspraak, Toetsvorm, Inhoud)
					.FinallyOnMainThread(() => IsBusy = false)
					.SubscribeDefaultOnError(Services,
						_ => { },
						async () => await Services.UI.NavigationService.GoBackAsync(navParams, useModalNavigation: true));
			}
			else
			{
				await Services.UI.NavigationService.GoBackAsync(navParams, useModalNavigation: true);
			}
		}

		private bool TestHasNoInhoud() => Toetsvorm != TaakType.H && Toetsvorm != TaakType.AT &&
		                                  string.IsNullOrWhiteSpace(Inhoud.SanitizeHtml());

		private async Task<bool> UserAbortsChanges()
		{
			return await Services.UI.DialogService.DisplayAlertAsync(
				() => AppResources.CancelChangesDialogTitle,
				null,
				() => AppResources.Yes,
				() => AppResources.No
			);
		}

		private async Task TestRequiresInhoud()
		{
			await Services.UI.DialogService.DisplayAlertAsync(
				null,
				() => AppResources.TestRequiresContent,
				() => AppResources.ButtonOk
			);
		}

		/// <summary>
		/// &amp;&amp; binds before ||, so there are two cases: with an existing task, any
		/// difference from the snapshot counts, and without one, any non-blank text counts.
		/// </summary>
		private bool UserChangedInhoud() =>
			Afspraak?.Huiswerk?.Type != null && Inhoud != originalParsedHuiswerkInhoud ||
			Afspraak?.Huiswerk == null && !string.IsNullOrWhiteSpace(Inhoud);
		
		/// <summary>
		/// A different type counts as a change unless it is one of the starting states.
		/// </summary>
		private bool UserChangedToetsVorm() =>
			Afspraak.Huiswerk?.Type != Toetsvorm && !BeginSituations();

		/// <summary>
		/// These states are no task with H chosen, or a stored AT that Initialize showed as H. For
		/// example, stored AT and Toetsvorm H differ, yet this returns true, so
		/// UserChangedToetsVorm stays false.
		/// </summary>
		private bool BeginSituations() =>
			Afspraak.Huiswerk == null && Toetsvorm == TaakType.H ||
			Afspraak.Huiswerk?.Type == TaakType.AT && Toetsvorm == TaakType.H;
	}
}
