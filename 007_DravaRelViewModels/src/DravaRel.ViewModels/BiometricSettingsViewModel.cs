/*
 * Backs the biometric section of the settings screen, which InstellingenViewModel hosts as a child
 * view model. Initialize takes the active account and starts two background lookups: one for
 * enrollment and one for the sensor type. Their setters raise change notifications for the derived
 * IsBiometricAvailable and BiometricSubTitle, so the view refreshes as each lookup lands. The
 * toggle command writes the new choice to the account model only when it differs from the stored
 * flag.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Plugin.Fingerprint.Abstractions;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using Unimplemented = System.Reactive.Unit;


namespace DravaRel.ViewModels
{
	public class BiometricSettingsViewModel : ViewModelBase, IChildViewModel
	{
		private UserAccount userAccount;
		private bool isBiometricEnrolled;
		private AuthenticationType availableAuthenticationType;
		public BiometricSettingsViewModel(IModel model, IServices services) : base(model, services)
		{}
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
		public bool IsBiometricAvailable => AvailableAuthenticationType != AuthenticationType.None;
		public bool IsBiometricEnrolled
		{
			get => isBiometricEnrolled;
			internal set
			{
				if (isBiometricEnrolled == value) return;
				isBiometricEnrolled = value;
				// BiometricSubTitle reads this flag, so its binding must be told to re-read as
				// well.
				OnPropertyChanged(nameof(BiometricSubTitle));
				OnPropertyChanged();
			}
		}
		public AuthenticationType AvailableAuthenticationType
		{
			get => availableAuthenticationType;
			internal set
			{
				if (availableAuthenticationType == value) return;
				availableAuthenticationType = value;
				// Both derived properties depend on the type, and None makes IsBiometricAvailable
				// false.
				OnPropertyChanged(nameof(IsBiometricAvailable));
				OnPropertyChanged(nameof(BiometricSubTitle));
				OnPropertyChanged();
			}
		}

		public System.Windows.Input.ICommand ToggleBiometric =>
			Commands.GetLogCommand<bool>(value => OnToggleSwitch(value), callerName: nameof(ToggleBiometric));
		/// <summary>
		/// Not being enrolled wins over the type, so an unenrolled Face device still shows the
		/// not-enrolled text. Enrolled Face shows the face text, and any other enrolled type, None
		/// included, falls through to the fingerprint text.
		/// </summary>
		public string BiometricSubTitle =>
			!IsBiometricEnrolled ? Services.UI.TranslationService.Translate(() => AppResources.NoBiometricEnrolledLabel) :
			AvailableAuthenticationType == AuthenticationType.Face ? Services.UI.TranslationService.Translate(() => AppResources.FaceIdInfoLabel) :
			Services.UI.TranslationService.Translate(() => AppResources.FingerprintInfoLabel);

		/// <summary>
		/// Routes the base-class entry point to the explicit interface implementation, so both
		/// callers get the same behaviour.
		/// </summary>
		public override IObservable<Unimplemented> Initialize(INavigationParameters parameters) => ((IChildViewModel)this).Initialize(parameters);

		IObservable<Unimplemented> IChildViewModel.Initialize(INavigationParameters parameters)
		{
			UserAccount = Model.Accounts.ActiveUserAccount;
			// Observable.StartAsync starts each task at once, and neither observable is awaited.
			// Initialize therefore returns before either lookup finishes, and the properties start
			// out as false and None.
			var initializeBiometricEnrolled = Observable.StartAsync(async () => IsBiometricEnrolled = await Services.Biometrics.IsAvailableAsync(false));
			var initializeAvailableType = Observable.StartAsync(async () =>
			{
				AvailableAuthenticationType = await Services.Biometrics.GetAuthenticationTypeAsync();
				RaisePropertyChanged(() => IsBiometricAvailable);
				RaisePropertyChanged(() => BiometricSubTitle);
			});
			return Observable.Return(Unimplemented.Default);
		}
		async Task OnToggleSwitch(bool toggleValue)
		{
			// Skips the model call when the switch already matches the stored flag, for example
			// when a binding echoes the current value back.
			if (toggleValue != UserAccount.BiometricsEnabled)
			{
				await Model.Accounts.UpdateBiometricsEnabled(UserAccount, toggleValue);
			}
		}
	}
}
