/*
 * Shared base for each step of the pincode flow, hosted inside a wrapper page. The constructor
 * wires the reactive pin pipeline, and Connect then supplies the model, services and identity
 * access that commands, navigation and attempt counting need. Steps hand the next state to each
 * other through the PincodeFlow navigation parameter. NavigateTo opens a new wrapper page with a
 * step, NavigateBack returns a state to the previous page, and a PincodeDone state received on
 * arrival keeps unwinding the stack. Failed attempts are counted here, and at the configured
 * maximum the application is reset.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Providers;
using DravaRel.Utils;
using Prism.Navigation;
using Xamarin.Forms;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using DravaRel.ViewModels.Extensions;

namespace DravaRel.ViewModels
{
	public abstract partial class PincodeViewModelBase : ExtendedBindableObject
	{
		IServices services;
		IModel model;
		bool isModal;
		string title;
		bool cancelClickCommandIsVisible;
		PincodeViewProperties pincodeViewProperties;
		IIdentityAccessManagement iam;

		protected PincodeViewModelBase(UserAccount userAccount)
		{
			UserAccount = userAccount;

			IsModal = true;
			CancelClickCommandIsVisible = false;
			SetupPincodeView();
		}

		/// <summary>
		/// A new command is built on each read, so the setters for Services, IsModal and visibility
		/// raise a change for this property. Bindings then pick up a command whose action and
		/// can-execute check use the current values.
		/// </summary>
		public ICommand CancelClickCommand
		{
			get
			{
				return Commands.GetLogCommand(
					() =>  Services.UI.NavigationService.GoBackAsync(null, IsModal),
					() => CancelClickCommandIsVisible);
		   }
		}

		public IServices Services
		{
			get { return services; }
			set
			{
				if (Equals(services, value))
				{
					return;
				}
				services = value;

				OnPropertyChanged(nameof(CancelClickCommand));
				OnPropertyChanged();
			}
		}

		public IModel Model
		{
			get { return model; }
			set
			{
				if (Equals(model, value))
				{
					return;
				}
				model = value;

				OnPropertyChanged();
			}
		}

		public bool IsModal
		{
			get => isModal;
			internal set
			{
				if (isModal == value)
				{
					return;
				}
				isModal = value;

				OnPropertyChanged(nameof(CancelClickCommand));
				OnPropertyChanged();
			}
		}

		public string Title
		{
			get { return title; }
			internal set
			{
				if (string.Equals(title, value, StringComparison.Ordinal))
				{
					return;
				}
				title = value;

				OnPropertyChanged();
			}
		}

		public string PincodeViewModelName => GetType().Name;

		public bool CancelClickCommandIsVisible
		{
			get => cancelClickCommandIsVisible;
			internal set
			{
				if (cancelClickCommandIsVisible == value)
				{
					return;
				}
				cancelClickCommandIsVisible = value;

				OnPropertyChanged(nameof(CancelClickCommand));
				OnPropertyChanged();
			}
		}

		public PincodeViewProperties PincodeViewProperties
		{
			get { return pincodeViewProperties; }
			internal set
			{
				if (Equals(pincodeViewProperties, value))
				{
					return;
				}
				pincodeViewProperties = value;

				OnPropertyChanged();
			}
		}

		public IIdentityAccessManagement Iam
		{
			get { return iam; }
			set
			{
				if (Equals(iam, value))
				{
					return;
				}
				iam = value;

				OnPropertyChanged();
			}
		}

		public UserAccount UserAccount { get; }

		public void Connect(IModel model, IServices services, IIdentityAccessManagement iam)
		{
			Model = model;
			Services = services;
			Iam = iam;
		}

		public virtual void Initialize(INavigationParameters parameters)
		{
		}

		public virtual Task OnValidPin()
		{
			return Task.CompletedTask;
		}

		public virtual Task OnInvalidPin()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Always reports the back press as handled; the cancel command runs only when it is
		/// visible.
		/// </summary>
		public bool OnBackButtonPressed()
		{
			if (CancelClickCommand.CanExecute(null))
			{
				CancelClickCommand.Execute(null);
			}
			return true;
		}

		public virtual Task OnResume(TimeSpan timeSlept)
		{
			return Task.CompletedTask;
		}

		public virtual void OnNavigatedFrom(INavigationParameters parameters)
		{
		}

		/// <summary>
		/// Only a PincodeDone state is acted on here. It is passed back unchanged, so each page of
		/// the flow closes in turn until the caller receives it. The navigation is started without
		/// being awaited.
		/// </summary>
		public virtual void OnNavigatedTo(INavigationParameters parameters)
		{
			if (parameters.TryGetValue(NavigationParams.PincodeFlow, out PincodeViewModelBase nextState) &&
				nextState is PincodeDone done)
			{
				Observable.StartAsync(() => NavigateBack(done));
			}
		}

		internal async Task NavigateBack(PincodeViewModelBase nextState, bool animated = true)
		{
			await Services.UI.NavigationService.GoBackAsync(
				new NavigationParameters {
					{ NavigationParams.PincodeFlow, nextState }
				},
				IsModal,
				animated);
		}

		internal async Task NavigateTo(PincodeViewModelBase next)
		{
			await Services.UI.NavigationService.NavigateAsync(
				SimpleViewModelBase.GetViewName<PincodeWrapperViewModel>(),
				new NavigationParameters {
					{ NavigationParams.PincodeFlow, next }
				},
				next.IsModal);
		}

		/// <summary>
		/// The configured maximum is compared after the attempt is registered; e.g. with a maximum
		/// of 3, a count of 3 on the account triggers the reset.
		/// </summary>
		internal async Task OnUserEnteredInvalidPin(UserAccount userAccount)
		{
			await Model.Accounts.RegisterFailedPinAttempt(userAccount);
			if (Services.Application.Config.Pincode.MaxAttempts <= userAccount.FailedPinAttempts)
			{
				await OnMaxAttemptsReached(userAccount);
			}
		}

		/// <summary>
		/// Clears the model first, then waits at most 500 ms for token revocation so the alert is
		/// not held up by it. After the alert, it resets the application and offers the same
		/// account for the next login.
		/// </summary>
		private async Task OnMaxAttemptsReached(UserAccount userAccount)
		{
			await Services.Application.ClearModel();

			var revoke = Iam.RevokeIamConnection(UserAccount.RefreshToken).DefaultLogOnException();
			// wait for the revocation at most 500 ms
			await Task.WhenAny(revoke, Task.Delay(500));

			await Services.UI.DialogService.DisplayAlertAsync(
				title: () => AppResources.PincodeFailedAllAttemptsTitle,
				message: () => AppResources.PincodeFailedAllAttemptsMessage,
				cancel: () => AppResources.ButtonOk);

			await Services.Application.ResetApplication(LoginOptions.ReuseAccount(userAccount));
		}
	}
}
