/*
 * Drives the settings screen and the pin-change round trip, and the constructor attaches the
 * biometric child view model. The change command opens the pin wrapper modally with a
 * PincodeWijzigenInvoeren state. When the flow returns here, OnNavigatedTo reads the "PincodeFlow"
 * parameter. A PincodeWijzigenKeuze state reopens the wrapper with the same parameters, and a
 * PincodeDone carrying a new pin is saved through the account model before UserAccount is
 * refreshed.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels.Services;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Unimplemented = System.Reactive.Unit;

namespace DravaRel.ViewModels
{
	public class InstellingenViewModel : ViewModelBase
	{
		private UserAccount userAccount;
		public InstellingenViewModel(Models.IModel model, IServices services, BiometricSettingsViewModel biometricSettingsViewModel) : base(model, services)
		{
			// Null is rejected at construction, so the child lookup in BiometricSettingsViewModel
			// is never handed a missing child.
			AddChildViewModel(biometricSettingsViewModel ?? throw new ArgumentNullException(nameof(biometricSettingsViewModel)));
		}
		public BiometricSettingsViewModel BiometricSettingsViewModel => GetChildViewModel<BiometricSettingsViewModel>();
		public UserAccount UserAccount
		{
			get => userAccount;
			private set
			{
				if (Equals(userAccount, value)) return;
				userAccount = value;
				OnPropertyChanged();
			}
		}
		/// <summary>
		/// Reads the active account when the command executes, not when the command is built.
		/// </summary>
		public ICommand PincodeWijzigenCommand => Commands.GetLogCommand(async () => await NavigateToPincodeWijzigen(Model.Accounts.ActiveUserAccount), callerName: nameof(PincodeWijzigenCommand));
		
		public override IObservable<Unimplemented> Initialize(INavigationParameters parameters)
		{
			// While a pin flow is returning, the account is left as it is. OnNavigatedTo sets it
			// only after a new pin is stored.
			if (!parameters.ContainsKey("PincodeFlow"))
			{
				UserAccount = Model.Accounts.ActiveUserAccount;
			}
			return Observable.Return(Unimplemented.Default);
		}
		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			if (parameters.TryGetValue("PincodeFlow", out PincodeViewModelBase pinState))
			{
				var wijzigen = pinState as PincodeWijzigenKeuze;
				if (wijzigen != null)
				{
					// The wrapper is placed in a NavigationPage and gets the same parameters, so
					// it receives this same Keuze state.
					Observable.StartAsync(async () => await Services.UI.NavigationService.NavigateAsync("NavigationPage/" + SimpleViewModelBase.GetViewName<PincodeWrapperViewModel>(), parameters, useModalNavigation: true, animated: true));
				}
				else if(pinState is PincodeDone done)
				{
					// A PincodeDone without a new pin, such as the one plain authentication
					// returns, changes nothing.
					if (done.NewPincode != null)
					{
						Observable.StartAsync(async () =>
						{
							await Model.Accounts.UpdatePincode(done.UserAccount, done.NewPincode);
							// Set only after the update completes, so bindings see the account
							// once the pin is stored.
							UserAccount = done.UserAccount;
						});
					}
				}
			}
		}

		private async Task NavigateToPincodeWijzigen(UserAccount userAccount)
		{
			await Services.UI.NavigationService.NavigateAsync(SimpleViewModelBase.GetViewName<PincodeWrapperViewModel>(), new NavigationParameters { { "PincodeFlow", new PincodeWijzigenInvoeren(userAccount) } }, useModalNavigation: true, animated: true);
		}
	}
}
