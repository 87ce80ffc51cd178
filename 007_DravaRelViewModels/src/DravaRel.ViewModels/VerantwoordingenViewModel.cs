/*
 * Lets a user record attendance for the pupils of one appointment (Afspraak). Initialize reads the
 * navigation parameters, binds a sorted pupil collection, takes each verantwoording type's
 * standard reason as the default for present, absent and late, and returns an observable that
 * reloads the types and can refresh the appointment. The present, absent and late commands go
 * through Send, and the select command goes through NavigateToDetail. Both set IsBusy, run
 * Validate and deal with an existing Ziek registration before sending an update or navigating.
 * IsBusy and IsBusyRefreshing block all four commands while either is set.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Extensions;
using DravaRel.Utils.Http.ServiceExceptions;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Xamarin.Essentials;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
	public class VerantwoordingenViewModel : ViewModelBase, IChildViewModel
	{
		/// <summary>
		/// Chooses how HandleExistingZiekRegistrationRemoval reports back. With RemoveOnly, the
		/// caller stops even after removal. With Overwrite, the caller goes on if the user
		/// confirmed.
		/// </summary>
		private enum ZiekRegistrationRemoveMethod
		{
			Overwrite,
			RemoveOnly
		}

		private Afspraak afspraak;
		private ReadOnlyObservableCollection<LeerlingDeelnemer> leerlingen;
		private ReadOnlyObservableCollection<SelectableReden> redenen;

		private bool isBusy;
		private bool isBusyRefreshing;
		private Reden standaardPresentReden;
		private Reden standaardAbsentReden;
		private Reden standaardTelaatReden;

		public VerantwoordingenViewModel(IModel model, IServices services) : base(model, services) { }

		/// <summary>
		/// The setter also raises the computed properties that read Afspraak, so bindings on them
		/// update when the appointment is replaced.
		/// </summary>
		public Afspraak Afspraak
		{
			get { return afspraak; }
			private set
			{
				if (Equals(afspraak, value)) return;
				afspraak = value;
				OnPropertyChanged(nameof(LessonVerantwoordAndNoEditPrivilege));
				OnPropertyChanged(nameof(CanEditRegistration));
				OnPropertyChanged(nameof(IsLessonInFuture));
				OnPropertyChanged(nameof(AbsentIsActive));
				OnPropertyChanged(nameof(TeLaatIsActive));
				OnPropertyChanged(nameof(Afspraak));
			}
		}

		public ReadOnlyObservableCollection<LeerlingDeelnemer> Leerlingen
		{
			get { return leerlingen; }
			private set
			{
				if (Equals(Leerlingen, value)) return;
				leerlingen = value;
				OnPropertyChanged(nameof(Leerlingen));
			}
		}

		public ReadOnlyObservableCollection<SelectableReden> Redenen
		{
			get { return redenen; }
			internal set
			{
				if (Equals(Redenen, value)) return;
				redenen = value;
				OnPropertyChanged(nameof(Redenen));
			}
		}

		/// <summary>
		/// Raising change notifications for the command properties makes bindings read them again,
		/// so their canExecute reflects the new flag.
		/// </summary>
		public bool IsBusy
		{
			get { return isBusy; }
			internal set
			{
				if (isBusy == value) return;
				isBusy = value;
				OnPropertyChanged(nameof(CanSend));
				OnPropertyChanged(nameof(LeerlingSelectCommand));
				OnPropertyChanged(nameof(PresentCommand));
				OnPropertyChanged(nameof(AbsentCommand));
				OnPropertyChanged(nameof(TelaatCommand));
				OnPropertyChanged(nameof(IsBusy));
			}
		}

		/// <summary>
		/// Nothing here sets this to true. Initialize resets it to false when the appointment
		/// refresh ends, whether or not the refresh fails.
		/// </summary>
		public bool IsBusyRefreshing
		{
			get { return isBusyRefreshing; }
			set
			{
				if (isBusyRefreshing == value) return;
				isBusyRefreshing = value;
				OnPropertyChanged(nameof(LeerlingSelectCommand));
				OnPropertyChanged(nameof(PresentCommand));
				OnPropertyChanged(nameof(AbsentCommand));
				OnPropertyChanged(nameof(TelaatCommand));
				OnPropertyChanged(nameof(IsBusyRefreshing));
			}
		}

		public Reden StandaardPresentReden
		{
			get { return standaardPresentReden; }
			internal set
			{
				if (Equals(standaardPresentReden, value)) return;
				standaardPresentReden = value;
				OnPropertyChanged(nameof(StandaardPresentReden));
			}
		}

		public Reden StandaardAbsentReden
		{
			get { return standaardAbsentReden; }
			internal set
			{
				if (Equals(standaardAbsentReden, value)) return;
				standaardAbsentReden = value;
				OnPropertyChanged(nameof(StandaardAbsentReden));
			}
		}

		public Reden StandaardTelaatReden
		{
			get { return standaardTelaatReden; }
			internal set
			{
				if (Equals(standaardTelaatReden, value)) return;
				standaardTelaatReden = value;
				OnPropertyChanged(nameof(StandaardTelaatReden));
			}
		}

		/// <summary>
		/// Editing needs a lesson dated today or earlier, and a lesson that is already justified
		/// also needs the update privilege.
		/// </summary>
		public bool CanEditRegistration => !LessonVerantwoordAndNoEditPrivilege && !IsLessonInFuture;

		public bool CanSend => !IsBusy;

		public bool HasUpdateVerantwoordeLesPrivilege => Model.Accounts.ActiveUserAccount.HasPrivilege(PrivilegeName.AgendaLesBijwerken, AccessType.All, Rol.Leerling);

		public System.Windows.Input.ICommand LeerlingSelectCommand => Commands.GetLogCommand<LeerlingDeelnemer>(
				  execute: async deelnemer => await NavigateToDetail(deelnemer),
				  canExecute: _ => !IsBusy && !IsBusyRefreshing,
				  nameof(LeerlingSelectCommand));

		public System.Windows.Input.ICommand PresentCommand => Commands.GetLogCommand<LeerlingDeelnemer>(
					  execute: async item => await Send(item, StandaardPresentReden),
					  canExecute: _ => !IsBusy && !IsBusyRefreshing,
					  nameof(PresentCommand));

		public System.Windows.Input.ICommand AbsentCommand => Commands.GetLogCommand<LeerlingDeelnemer>(
					  execute: async item => await Send(item, StandaardAbsentReden),
					  canExecute: _ => !IsBusy && !IsBusyRefreshing,
					  nameof(AbsentCommand));

		public System.Windows.Input.ICommand TelaatCommand => Commands.GetLogCommand<LeerlingDeelnemer>(
					  execute: async item => await Send(item, StandaardTelaatReden),
					  canExecute: _ => !IsBusy && !IsBusyRefreshing,
					  nameof(TelaatCommand));

		/// <summary>
		/// Reads the first Absent type entry, or the first Te_Laat entry on the next line. Both
		/// values are false for a lesson dated after today.
		/// </summary>
		public bool AbsentIsActive => Model.Verantwoordingen.Types.FirstOrDefault(x => x.Type == RedenType.Absent).IsActief && !IsLessonInFuture;
		public bool TeLaatIsActive => Model.Verantwoordingen.Types.FirstOrDefault(x => x.Type == RedenType.Te_Laat).IsActief && !IsLessonInFuture;

		private bool LessonVerantwoordAndNoEditPrivilege => (Afspraak?.IsVerantwoord ?? false) && !HasUpdateVerantwoordeLesPrivilege;

		/// <summary>
		/// Only dates are compared. A lesson beginning later today is not in the future, but one
		/// beginning tomorrow at 08:00 is, even when it is now 23:00 today.
		/// </summary>
		private bool IsLessonInFuture => (Afspraak?.Period != null && Afspraak.Period.Begin.Date > AppDateTime.Now.Date);

		/// <summary>
		/// Routes the base override to the explicit interface implementation, so both entry points
		/// run the same setup.
		/// </summary>
		public override IObservable<Unit> Initialize(INavigationParameters parameters) => ((IChildViewModel)this).Initialize(parameters);

		IObservable<Unit> IChildViewModel.Initialize(INavigationParameters parameters)
		{
			// The refresh flag is only read when the key exists. If the key is missing, b stays
			// false and refreshAfspraak stays empty.
			var hasAfspraakParam = parameters.TryGetValue("afspraak", out Afspraak a);
			var hasRefreshParam = parameters.TryGetValue("refresh", out bool b);

			if (hasAfspraakParam)
			{
				Afspraak = a;

				// Keeps the pupil list sorted by LeerlingDeelnemer.DefaultSort and mirrors it into
				// a read-only collection. When a batch of changes is larger than the thresholds,
				// the list is rebuilt as a whole instead of being changed item by item.
				Afspraak.Leerlingen
					.ToObservableChangeSet()
					.Sort(LeerlingDeelnemer.DefaultSort, resetThreshold: 50)
					.Bind(out ReadOnlyObservableCollection<LeerlingDeelnemer> leerlingenBindingCollection, resetThreshold: 25)
					.Subscribe()
					.DisposeWith(Subscriptions);

				// Get standard Redenen
				Model.Verantwoordingen.Types.ToObservableChangeSet(x => x.GetHashCode())
					.ToCollection()
					.SelectMany(x => x)
					.Select(entry => entry.Redenen.FirstOrDefault(reden => reden.IsStandaard))
					.Subscribe(reden => SetStandaardTelaatAndAbsent(reden))
					.DisposeWith(Subscriptions);

				// Whenever the appointment's verantwoord flag changes, CanEditRegistration is
				// raised again, because that property depends on the flag.
				this.WhenValueChanged(vm => vm.Afspraak.IsVerantwoord)
					.DoOnMainThread(_ => { })
					.Subscribe(_ => RaisePropertyChanged(() => CanEditRegistration))
					.DisposeWith(Subscriptions);

				// Set only after the binding has filled the collection, so the view gets the
				// sorted list in a single change.
				Leerlingen = leerlingenBindingCollection;
			}

			// Observable.If checks its condition on subscription and yields an empty sequence when
			// it is false. The merged result completes once both parts complete, and nothing runs
			// until the caller subscribes.
			var updateVerantwoordingTypes = Observable.If(() => hasAfspraakParam, Model.Verantwoordingen.UpdateVerantwoordingTypesAsync(false));
			var refreshAfspraak = Observable.If(() => hasRefreshParam && Afspraak != null, Model.Afspraken.ExtendAfspraakWithLeerlingenEnVerantwoordingen(Afspraak, b).Finally(() => IsBusyRefreshing = false));
			return Observable.Merge(updateVerantwoordingTypes, refreshAfspraak);
		}

		/// <summary>
		/// Each dialog helper returns null when its case does not apply, which lets Validate chain
		/// them with ?? and show only the first that applies.
		/// </summary>
		private Dialog NoInternetDialog() => !Services.Connectivity.IsConnected ? new Dialog(() => AppResources.NoInternetTitle, () => AppResources.NoInternetMessage) : null;

		private Dialog LessonIsInFutureDialog() => IsLessonInFuture ? new Dialog(() => AppResources.LessonInFutureTitle, () => AppResources.LessonInFutureMessage) : null;

		/// <summary>
		/// Offered with a cancel button, so a user with the update privilege can still back out of
		/// changing a lesson that is already justified.
		/// </summary>
		private Dialog LessonIsVerantwoordDialog()
		{
			if (Afspraak.IsVerantwoord && HasUpdateVerantwoordeLesPrivilege)
			{
				return new Dialog(() => AppResources.LessonHasBeenJustifiedAlreadyTitle, () => AppResources.LessonHasBeenJustifiedAlreadyMessage, showCancelButton: true);
			}
			else return null;
		}

		/// <summary>
		/// Runs for the standard reason of each type every time the type collection changes. A null
		/// reason, meaning a type with no standard reason, is skipped, so the earlier default
		/// stays. Types other than the three shown are ignored.
		/// </summary>
		private void SetStandaardTelaatAndAbsent(Reden reden)
		{
			if (reden != null)
			{
				switch (reden.Type)
				{
					case RedenType.Aanwezig:
						StandaardPresentReden = reden;
						break;

					case RedenType.Absent:
						StandaardAbsentReden = reden;
						break;

					case RedenType.Te_Laat:
						StandaardTelaatReden = reden;
						break;
				}
			}
		}

		/// <summary>
		/// When the pupil has a Ziek registration, the user is only asked to remove it, and no
		/// navigation follows in that call, even if the user confirms.
		/// </summary>
		private async Task NavigateToDetail(LeerlingDeelnemer deelnemer)
		{
			IsBusy = true;
			// IsBusy is reset on every early exit, because otherwise all four commands would stay
			// disabled.
			if (!await Validate()) { IsBusy = false; return; };

			var removedZiekRegistration = await HandleExistingZiekRegistrationRemoval(deelnemer, ZiekRegistrationRemoveMethod.RemoveOnly);
			if (removedZiekRegistration)
			{
				await Services.UI.NavigationService.NavigateAsync(GetViewName<VerantwoordingRegistratieViewModel>(), new NavigationParameters { { "afspraak", Afspraak }, { "deelnemer", deelnemer } }, true, true);
			}

			IsBusy = false;
		}

		/// <summary>
		/// Sends selected <see cref="Reden"/> to the server.
		/// Shows error message at the end of the call on error.
		/// </summary>
		private async Task Send(LeerlingDeelnemer deelnemer, Reden reden)
		{
			IsBusy = true;
			// Choosing present again for a pupil already marked present does nothing and sends
			// nothing.
			if (deelnemer.IsPresent && reden == StandaardPresentReden) { IsBusy = false; return; };
			if (!await Validate()) { IsBusy = false; return; };

			// True when there is no Ziek registration, or when the user confirmed and the Ziek
			// reasons have already been sent as removed.
			var overwriteZiekRegistration = await HandleExistingZiekRegistrationRemoval(deelnemer, ZiekRegistrationRemoveMethod.Overwrite);

			if (overwriteZiekRegistration)
			{
				// Builds the new reason list from the chosen reason and, for a late mark, the
				// pupil's current reasons.
				var redenen = GetRedenenToSend(deelnemer.Verantwoordingen.Select(r => r.Reden), reden);

				// IsBusy is cleared on the main thread however the call ends. A conflict shows the
				// dedicated dialog, and other errors go to the default error handling.
				await Model.Afspraken
						   .UpdateVerantwoordingSelection(Afspraak, deelnemer, redenen.ToList())
						   .FinallyOnMainThread(() => IsBusy = false)
						   .Catch<Unit, ConflictException>(_ => Services.UI.DialogService.ShowVerantwoordingConflictDialog().ToObservable())
						   .ObserveOn(RxApp.MainThreadScheduler)
						   .CatchDefaultOnError(Services)
						   .GetAwaiter();
			}
			else IsBusy = false;
		}

		/// <summary>
		/// Asks user if existing Ziek-registration for given <see cref="LeerlingDeelnemer"/> needs to be overwritten if it exists
		/// </summary>
		private async Task<bool> HandleExistingZiekRegistrationRemoval(LeerlingDeelnemer deelnemer, ZiekRegistrationRemoveMethod removeMethod)
		{
			// Without a Ziek registration, the method returns true and the caller goes on as
			// usual.
			var hasDeelnemerZiekRegistration = HasDeelnemerZiekRegistration(deelnemer);
			if (hasDeelnemerZiekRegistration)
				switch (removeMethod)
				{
					case ZiekRegistrationRemoveMethod.RemoveOnly:
						await RemoveZiekRegistrationByConfirmation(deelnemer, () => AppResources.StudentIsSickTitle, () => AppResources.StudentIsSickLabel, () => AppResources.RemoveLabel);
						return false;
					case ZiekRegistrationRemoveMethod.Overwrite:
						return await RemoveZiekRegistrationByConfirmation(deelnemer, () => AppResources.OverwriteStudentSickTitle, () => AppResources.OverwriteStudentSickLabel, () => AppResources.OverWriteLabel);
				}
			return true;
		}

		/// <summary>
		/// On a justified lesson without the edit privilege, the method returns false with no
		/// dialog. Otherwise the first applicable dialog is shown in this order: no internet,
		/// lesson in the future, already justified. The result of ShowDialog decides whether to go
		/// on.
		/// </summary>
		private async Task<bool> Validate()
		{
			if (LessonVerantwoordAndNoEditPrivilege)
			{
				return false;
			}

			var dialogData = NoInternetDialog() ?? LessonIsInFutureDialog() ?? LessonIsVerantwoordDialog();
			return await Services.UI.ShowDialog(dialogData);
		}

		private async Task<bool> RemoveZiekRegistrationByConfirmation(LeerlingDeelnemer deelnemer, Expression<Func<string>> title, Expression<Func<string>> message, Expression<Func<string>> confirmText)
		{
			// The pupil's composed name is passed along with the texts for the alert.
			var confirmedOverwrite = await Services.UI.DialogService.DisplayAlertAsync(title, message, confirmText, () => AppResources.CancelLabel, deelnemer.ComposedName);

			if (confirmedOverwrite)
			{
				// Every reason except the Ziek ones is sent back, so the other registrations stay
				// and only the sickness is cleared.
				var redenenToSend = deelnemer.Verantwoordingen.Where(v => v.Reden.Type != RedenType.Ziek).Select(r => r.Reden).ToList();

				await Model.Afspraken
						   .UpdateVerantwoordingSelection(Afspraak, deelnemer, redenenToSend)
						   .Catch<Unit, ConflictException>(_ => Services.UI.DialogService.ShowVerantwoordingConflictDialog().ToObservable())
						   .ObserveOn(RxApp.MainThreadScheduler)
						   .CatchDefaultOnError(Services)
						   .GetAwaiter();
				return true;
			}

			return false;
		}

		private bool HasDeelnemerZiekRegistration(LeerlingDeelnemer deelnemer)
		{
			return deelnemer.Verantwoordingen.Any(v => v.Reden.Type == RedenType.Ziek);
		}

		/// <summary>
		/// The chosen reason always comes first. For a late mark, existing Huiswerk, Briefje and
		/// Materialen reasons are kept. For example, existing [Absent, Huiswerk] plus Te_Laat gives
		/// [Te_Laat, Huiswerk]. For any other type, only the chosen reason is sent, so sending
		/// Absent gives [Absent].
		/// </summary>
		private IEnumerable<Reden> GetRedenenToSend(IEnumerable<Reden> existingRedenen, Reden redenToSend)
		{
			IList<Reden> result = new List<Reden> { redenToSend };
			if (redenToSend.Type == RedenType.Te_Laat)
			{
				result.AddRange(existingRedenen.Where(r => !(r.Type != RedenType.Huiswerk && r.Type != RedenType.Briefje) || r.Type == RedenType.Materialen));
			}

			return result;
		}

	}
}
