/*
 * Shows the model's tests grouped by the day they are taken. It loads them when navigation passes
 * a refresh flag and offers commands to open, delete, finalize or create a test. Initialize must
 * run with "refresh" before ToetsenGroepen exists, because the grouping pipeline is built only
 * after the first update finishes. IsBusy is the shared gate: WrapCommandAction sets it around
 * each command's work, and every command's can-execute check reads it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Extensions;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;

namespace DravaRel.ViewModels
{
	public class ToetsenViewModel : ViewModelBase
	{
		public ToetsenViewModel(IModel model, IServices services) : base(model, services)
		{
			IsActionButtonVisible = true;
			
			// Subscribe to network connectivity.
			this.SetupAndDisposeConnectivity(vm => vm.IsConnected);
		}

		#region Properties

		private bool _isBusy;

		/// <summary>
		/// Gets or sets if the view is handling an async operation.
		/// </summary>
		public bool IsBusy
		{
			get => this._isBusy;
			internal set
			{
				if (this._isBusy == value) return;
				this._isBusy = value;
				OnPropertyChanged(nameof(ShowEmptyStateText));
				// Each of these command getters calls Commands.GetLogCommand again on access, so
				// raising their names makes bindings re-read the command and re-check its !IsBusy
				// condition.
				OnPropertyChanged(nameof(ToetsSelectedCommand));
				OnPropertyChanged(nameof(ToetsDeleteCommand));
				OnPropertyChanged(nameof(ToetsFinalizeCommand));
				OnPropertyChanged(nameof(ActionButtonCommand));
				OnPropertyChanged();
			}
		}

		private bool _isBusyRefreshing;

		public bool IsBusyRefreshing
		{
			get => this._isBusyRefreshing;
			set
			{
				if (this._isBusyRefreshing == value) return;
				this._isBusyRefreshing = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Pull-to-refresh needs both a connection and privilege, and IsConnected's setter notifies
		/// this property.
		/// </summary>
		public bool CanPullToRefresh => IsConnected && HasToetsenPrivilege;

		/// <summary>
		/// True only for a connected, idle view with an empty list and a held privilege. The
		/// grouping pipeline also raises it on every change set.
		/// </summary>
		public bool ShowEmptyStateText => IsConnected && !IsBusy
		                                              && !Model.Toetsen.ToetsLijst.Any() && !ShowNoPrivilegeToetsenStateText;

		public bool ShowNoPrivilegeToetsenStateText => !HasToetsenPrivilege;

		private ReadOnlyObservableCollection<ToetsenGroep> _toetsenGroepen;

		/// <summary>
		/// Gets a collection with test groups.
		/// </summary>
		public ReadOnlyObservableCollection<ToetsenGroep> ToetsenGroepen
		{
			get => this._toetsenGroepen;
			private set
			{
				// Equals here compares the collection instances, so assigning the same instance
				// raises nothing.
				if (Equals(this.ToetsenGroepen, value)) return;
				this._toetsenGroepen = value;
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// The filter keeps tests whose IsAfgerond equals this value, so false shows only
		/// unfinished tests, not all of them.
		/// </summary>
		private bool _filterAfgerond;

		/// <summary>
		/// Gets or sets if only the completed tests schould show.
		/// </summary>
		public bool FilterAfgerond
		{
			get => this._filterAfgerond;
			set
			{
				if (this._filterAfgerond == value) return;
				this._filterAfgerond = value;
				OnPropertyChanged();
			}
		}

		private bool _isConnected;

		/// <summary>
		/// Gets or sets if the app has internet access.
		/// </summary>
		public bool IsConnected
		{
			get => this._isConnected;
			internal set
			{
				if (this._isConnected == value) return;
				this._isConnected = value;
				OnPropertyChanged(nameof(CanPullToRefresh));
				OnPropertyChanged(nameof(ShowEmptyStateText));
				OnPropertyChanged();
			}
		}

		/// <summary>
		/// Open a Toets based on the item that is passed.
		/// </summary>
		public ICommand ToetsSelectedCommand =>
			Commands.GetLogCommand<Toets>(toets => WrapCommandAction(OnToetsSelected(toets)),
										  toets => !IsBusy, nameof(ToetsSelectedCommand));

		/// <summary>
		/// Removes the test.
		/// </summary>
		public ICommand ToetsDeleteCommand => Commands.GetLogCommand<Toets>(toets =>
																				WrapCommandAction(
																				OnToetsDeleteClicked(toets)), toets => !IsBusy, nameof(ToetsDeleteCommand));

		/// <summary>
		/// Marks the given test as handeld.
		/// </summary>
		public ICommand ToetsFinalizeCommand =>
			Commands.GetLogCommand<Toets>(toets => WrapCommandAction(Model.Toetsen.FinalizeToets(toets)),
										  toets => !IsBusy, nameof(ToetsFinalizeCommand));

		/// <summary>
		/// Handles Action button clicks.
		/// </summary>
		public ICommand ActionButtonCommand => Commands.GetLogCommand(async () =>
			{
				// Switch to a new test.
				await Services.UI.NavigationService.NavigateAsync(GetViewName<NewToetsViewModel>(), useModalNavigation: true);
			}, () => !IsBusy, nameof(ActionButtonCommand));

		/// <summary>
		/// Gets if the active account has access to the tests.
		/// </summary>
		private bool HasToetsenPrivilege => Model.Accounts.ActiveUserAccount.HasPrivilege(PrivilegeName.Registratie,
																						   AccessType.Inzien, Rol.Leerling) ||
											Model.Accounts.ActiveUserAccount.HasPrivilege(PrivilegeName.Toetsen,
																						  AccessType.Inzien, Rol.Leerling);

		#endregion

		#region Methods

		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			// A "toets" parameter takes precedence: the view goes straight to that test's details
			// and skips any refresh.
			if (parameters.TryGetValue("toets", out Toets toets))
			{
				return OnToetsSelected(toets);
			}

			if (parameters.TryGetValue("refresh", out bool refresh))
			{
				if (HasToetsenPrivilege && !parameters.ContainsKey("toets"))
				{
					// A pull-to-refresh (refresh true) shows only the refresh indicator; otherwise
					// the whole view is marked busy.
					IsBusy = !refresh;
					IsBusyRefreshing = refresh;

					return Model.Toetsen.UpdateToetsenAsync(AppDateTime.Now, refresh)
								.FinallyOnMainThread(() =>
								{
									// Update wrapper for subscription.
									SetupToetsenGroepen();

									IsBusy = false;
									IsBusyRefreshing = false;
								});
				}
			}

			// Without a matching parameter or without privilege, this completes at once with a
			// single Unit.
			return Observable.Return(Unit.Default);
		}

		private IObservable<Unit> OnToetsSelected(Toets toets) =>
			Observable.FromAsync(() => Navigate<ToetsDetailViewModel>(toets));

		/// <summary>
		/// If the dialog returns false, Where drops the value, so nothing is deleted and the
		/// sequence completes empty.
		/// </summary>
		private IObservable<Unit> OnToetsDeleteClicked(Toets toets) => Observable.FromAsync(DeleteToetsDialog)
																				 .Where(delete => delete)
																				 .SelectMany(_ =>
																								 Model.Toetsen.DeleteToets(toets));

		private IObservable<Unit> WrapCommandAction(IObservable<Unit> action)
		{
			// IsBusy is set when the command runs, before the action is subscribed, which disables
			// all commands until the finally callback clears it.
			IsBusy = true;

			return action.FinallyOnMainThread(() =>
				{
					IsBusy = false;
					IsBusyRefreshing = false;
				})
						 .CatchDefaultOnError(this.Services);
		}

		private Task<bool> DeleteToetsDialog() => Services.UI.DialogService.DisplayAlertAsync(() => AppResources.DeleteToetsTitle,
															() => AppResources.DeleteToetsText, () => AppResources.DeleteLabel,
															() => AppResources.CancelLabel);

		private Task Navigate<T>(Toets toets) where T : ViewModelBase
		{
			// The key "toets" is the one Initialize looks for when this view model is the target.
			var parameters = new NavigationParameters { { "toets", toets } };

			var viewName = GetViewName<T>();
			return Services.UI.NavigationService.NavigateAsync(viewName, parameters, useModalNavigation: false);
		}

		private void SetupToetsenGroepen()
		{
			// Built once; later refreshes change ToetsLijst in place, and those changes flow
			// through the existing subscription.
			if (ToetsenGroepen == null)
			{
				// Each change of FilterAfgerond emits a new predicate, which makes Filter
				// re-evaluate every test.
				IObservable<Func<Toets, bool>> observableValue = this.WhenValueChanged(vm => vm.FilterAfgerond).Select(filter =>
					{
						Func<Toets, bool> func = toets => toets.IsAfgerond == filter;

						return func;
					});

				// Items are keyed by hash code, and AutoRefresh re-filters a test when its
				// IsAfgerond changes. Tests are then grouped by the date part of AfnameOp and
				// turned into ToetsenGroep items sorted by ascending Day. For example, tests on
				// the 5th, the 3rd and the 5th give two groups, the 3rd first. The subscription is
				// disposed with Subscriptions.
				Model.Toetsen.ToetsLijst.ToObservableChangeSet(x => x.GetHashCode())
						.AutoRefresh(toets => toets.IsAfgerond).Filter(observableValue)
						.Group(toets => toets.AfnameOp.Date).Transform(ToetsenGroep.FromGroup)
						.Sort(SortExpressionComparer<ToetsenGroep>.Ascending(t => t.Day)).Bind(out var observable)
						.DisposeMany().ObserveOn(RxApp.MainThreadScheduler).Do(_ => RaisePropertyChanged(() => ShowEmptyStateText)).Subscribe().DisposeWith(this.Subscriptions);

				// Bind supplies the collection that the pipeline keeps updated; assigning it
				// notifies the view.
				ToetsenGroepen = observable;
			}
		}

		#endregion
	}
}
