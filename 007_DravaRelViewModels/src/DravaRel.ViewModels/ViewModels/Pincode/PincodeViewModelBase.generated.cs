/*
 * Reactive pipeline that watches the bound pin, trims overflow, and clears the valid and error
 * flags on each change. Once the pin reaches its required length, it validates the pin and runs
 * the step's valid or invalid handler with input disabled.
 */
using System;
using System.Reactive.Linq;
using DynamicData.Binding;

namespace DravaRel.ViewModels
{
	partial class PincodeViewModelBase
	{
		/// <summary>
		/// Keeps only the characters past maxLength once the pin is too long; e.g. max 5 and
		/// "123456" give "6", so a sixth key starts a new pin.
		/// </summary>
		string WrapPincode(string currentPin, int maxLength)
			=> maxLength < currentPin.Length
				? currentPin.Substring(maxLength, currentPin.Length - maxLength)
				: currentPin;

		private void SetupPincodeView()
		{
			this
				.WhenValueChanged(vm => vm.PincodeViewProperties.Pincode)
				.Where(pin => pin != null && UserAccount != null)
				.Select(pin => WrapPincode(pin, PincodeViewProperties.PinLength))
				.DistinctUntilChanged()
				.Do(pin =>
				{
					// Writing the trimmed pin back raises another change, which
					// DistinctUntilChanged then drops.
					PincodeViewProperties.Pincode = pin;
					PincodeViewProperties.PincodeValid = false;
					PincodeViewProperties.PincodeError = false;
				})
				.Where(pin => pin.Length == PincodeViewProperties.PinLength)
				.Select(pin => PincodeViewProperties.ValidatePincode(pin))
				.Subscribe(async isValid =>
				{
					PincodeViewProperties.PincodeValid = isValid;
					PincodeViewProperties.PincodeError = !isValid;
					if (isValid)
					{
						await PincodeViewProperties.WithInputDisabled(OnValidPin);
						PincodeViewProperties.ResetPin();
					}
					else
					{
						PincodeViewProperties.UpdateOnError();
						await PincodeViewProperties.WithInputDisabled(OnInvalidPin);
					}
				});
		}
	}
}
