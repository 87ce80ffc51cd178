/*
 * Bindable state for a pin entry screen: the message, the typed pin and its expected length, hint
 * text, valid and error flags, biometric options, and whether input is enabled. Subclasses
 * override validation and the error hint, and the owning step's pipeline drives the rest.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Utils;

namespace DravaRel.ViewModels
{
	public class PincodeViewProperties : ExtendedBindableObject
	{
		string message;
		string pincode = string.Empty;
		int pinLength;
		string hint = string.Empty;
		bool pincodeValid;
		bool pincodeError;
		bool biometricTypeIsFinger;
		bool biometricsEnabled;
		ICommand biometricsCommand;
		bool isEnabled = true;

		public PincodeViewProperties(UserAccount userAccount)
		{
			UserAccount = userAccount;
			// Length follows the stored pin, e.g. "1234" gives 4; without an account or pin it
			// falls back to five.
			PinLength = UserAccount?.Pincode?.Length ?? PincodeKeuzeProperties.PincodeLength;
		}

		public string Message
		{
			get => message;
			internal set
			{
				if (string.Equals(message, value, System.StringComparison.Ordinal))
				{
					return;
				}
				message = value;

				OnPropertyChanged();
			}
		}

		public string Pincode
		{
			get { return pincode; }
			// Public setter so the view can write typed digits. Equal values raise no change, so
			// the step's pipeline does not see repeats.
			set
			{
				if (string.Equals(pincode, value, System.StringComparison.Ordinal))
				{
					return;
				}
				pincode = value;

				OnPropertyChanged();
			}
		}

		public int PinLength
		{
			get => pinLength;
			internal set
			{
				if (pinLength == value)
				{
					return;
				}
				pinLength = value;

				OnPropertyChanged();
			}
		}

		public string Hint
		{
			get => hint;
			internal set
			{
				if (string.Equals(hint, value, System.StringComparison.Ordinal))
				{
					return;
				}
				hint = value;

				OnPropertyChanged();
			}
		}

		public bool PincodeValid
		{
			get => pincodeValid;
			internal set
			{
				if (pincodeValid == value)
				{
					return;
				}
				pincodeValid = value;

				OnPropertyChanged();
			}
		}

		public bool PincodeError
		{
			get => pincodeError;
			internal set
			{
				if (pincodeError == value)
				{
					return;
				}
				pincodeError = value;

				OnPropertyChanged();
			}
		}

		public bool BiometricTypeIsFinger
		{
			get => biometricTypeIsFinger;
			internal set
			{
				if (biometricTypeIsFinger == value)
				{
					return;
				}
				biometricTypeIsFinger = value;

				OnPropertyChanged();
			}
		}

		public bool BiometricsEnabled
		{
			get => biometricsEnabled;
			internal set
			{
				if (biometricsEnabled == value)
				{
					return;
				}
				biometricsEnabled = value;

				OnPropertyChanged();
			}
		}

		public ICommand BiometricsCommand
		{
			get { return biometricsCommand; }
			internal set
			{
				if (Equals(biometricsCommand, value))
				{
					return;
				}
				biometricsCommand = value;

				OnPropertyChanged();
			}
		}

		public bool IsEnabled
		{
			get => isEnabled;
			internal set
			{
				if (isEnabled == value)
				{
					return;
				}
				isEnabled = value;

				OnPropertyChanged();
			}
		}

		internal UserAccount UserAccount { get; }

		/// <summary>
		/// Waits for both the action and the delay, so input stays off for at least 300 ms even
		/// when the action finishes sooner, e.g. in 100 ms.
		/// </summary>
		public async Task WithInputDisabled(System.Func<Task> action)
		{
			IsEnabled = false;
			// keep input disabled for at least 300 ms
			await Task.WhenAll(action(), Task.Delay(300));
			IsEnabled = true;
		}

		public void ResetPin()
		{
			// Clears the hint as well as the pin, so the next attempt starts without a leftover
			// error message.
			Hint = string.Empty;
			Pincode = string.Empty;
		}

		public virtual bool ValidatePincode(string pincode)
		{
			// Default check against the stored pin; with no account, only a null input would
			// match.
			return UserAccount?.Pincode == pincode;
		}

		public virtual void UpdateOnError()
		{
		}
	}
}
