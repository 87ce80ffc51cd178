/*
 * Pin entry screen that also offers biometric sign-in for the account. Entering the page starts a
 * biometric attempt at once, and the BiometricsCommand on the pin view starts another.
 * SyncBiometrics refreshes whether biometrics may be offered and which message to show.
 * AuthenticateBiometrics calls it first and stops when biometrics are off. A valid pin or a
 * successful biometric check clears the failed-attempt count and navigates back with an empty
 * PincodeDone.
 */
using DravaRel.Models.Entities.Accounts;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Plugin.Fingerprint.Abstractions;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace DravaRel.ViewModels
{
	public class AuthenticateViewModel : PincodeViewModelBase
	{
		/// <summary>
		/// Shared by every biometric request this instance makes. AuthenticateActionViewModel
		/// cancels it when leaving, which ends any open prompt.
		/// </summary>
		internal CancellationTokenSource BiometricsCancellationSource { get; } = new CancellationTokenSource();

		public AuthenticateViewModel(UserAccount userAccount) : base(userAccount)
		{
			Title = AppResources.PincodeInvoerenLabel;
			PincodeViewProperties = new PincodeInvoerenProperties(userAccount);
			PincodeViewProperties.BiometricsCommand = Commands.GetLogCommand(() => AuthenticateBiometrics(), callerName: nameof(PincodeViewProperties.BiometricsCommand));
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);
			Observable.StartAsync(AuthenticateBiometrics);
		}

		public override async Task OnResume(TimeSpan timeSlept)
		{
			// A partly typed pin is cleared only after a sleep longer than TimeTillPinReset.
			// Biometric state is refreshed on every resume either way.
			if (Services.Application.Config.Pincode.TimeTillPinReset < timeSlept)
			{
				PincodeViewProperties.ResetPin();
			}
			await SyncBiometrics();
		}

		public override async Task OnValidPin()
		{
			await Model.Accounts.ResetFailedPinAttempts(UserAccount);
			await NavigateBack(new PincodeDone(), animated: true);
		}

		public override async Task OnInvalidPin()
		{
			await OnUserEnteredInvalidPin(UserAccount);
		}

		public async Task SyncBiometrics()
		{
			var availability = await Services.Biometrics.GetAvailabilityAsync(false);
			// The sensor type is queried only when biometrics are available. Otherwise None makes
			// BiometricTypeIsFinger false.
			var type = availability == FingerprintAvailability.Available ? await Services.Biometrics.GetAuthenticationTypeAsync() : AuthenticationType.None;
			PincodeViewProperties.BiometricTypeIsFinger = type == AuthenticationType.Fingerprint;
			// Needs both device availability and the account's opt-in, and a null account counts
			// as not opted in.
			PincodeViewProperties.BiometricsEnabled = availability == FingerprintAvailability.Available && UserAccount?.BiometricsEnabled == true;
		}

		public async Task AuthenticateBiometrics()
		{
			await SyncBiometrics();
			
			if (!PincodeViewProperties.BiometricsEnabled)
			{
				return;
			}

			// Alternative authentication is off, so the device's own passcode cannot stand in for
			// biometrics. The fallback button is titled with the pin-entry message.
			var request = new AuthenticationRequestConfiguration(
				PincodeViewProperties.BiometricTypeIsFinger
					? AppResources.BiometricFingerprintMessage
					: AppResources.BiometricFaceIdMessage,
				AppResources.AuthenticationReason)
			{
				AllowAlternativeAuthentication = false,
				FallbackTitle = AppResources.PincodeInvoerenMessage
			};
			var result = await Services.Biometrics.AuthenticateAsync(request, BiometricsCancellationSource.Token);
			switch (result.Status)
			{
				case FingerprintAuthenticationResultStatus.Succeeded:
					// Stores the current time in the shared LastSleepTime before continuing as for
					// a valid pin.
					ViewModelBase.LastSleepTime = AppDateTime.Now;
					await OnValidPin();
					break;
				// Cancelling or choosing the fallback leaves the pin pad showing with no alert.
				// Any other non-success status shows the failure alert.
				case FingerprintAuthenticationResultStatus.Canceled:
					break;
				case FingerprintAuthenticationResultStatus.FallbackRequested:
					break;
				default:
					await Services.UI.DialogService.DisplayAlertAsync(() => AppResources.BiometricAttemptFailedTitle, () => AppResources.BiometricAttemptFailedMessage, () =>  AppResources.ButtonOk);
					break;
			}
		}
	}
}
