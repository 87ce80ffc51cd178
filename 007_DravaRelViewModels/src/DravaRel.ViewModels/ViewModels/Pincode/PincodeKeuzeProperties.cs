/*
 * Settings for choosing a new pin of length five. A choice is rejected when it is in a list of
 * trivial codes or equals the account's current pin, and the error hint says which case applied.
 */
using DravaRel.Models.Entities.Accounts;
using System.Linq;

namespace DravaRel.ViewModels
{
	public class PincodeKeuzeProperties : PincodeViewProperties
	{
		internal const int PincodeLength = 5;
		private bool isSamePin;

		public PincodeKeuzeProperties(UserAccount userAccount) : base(userAccount)
		{
			Message = Localization.AppResources.PincodeKeuzeMessage;

			Hint = Localization.AppResources.PincodeKeuzeHint;
			PinLength = PincodeLength;
		}

		public override bool ValidatePincode(string pincode)
		{
			// UpdateOnError reads this flag, so it must run after ValidatePincode; e.g. a stored
			// pin 48213 and input 48213 give the hint for the same-pin case.
			isSamePin = UserAccount?.Pincode == pincode;
			return !PincodeBlacklist.Any(p => p == pincode) && !isSamePin;
		}

		public override void UpdateOnError()
		{
			Hint = isSamePin
				? $"{Localization.AppResources.DezelfdePincodeLabel} {Localization.AppResources.PincodeKeuzeHint} {Localization.AppResources.ProbeerOpnieuwLabel}"
				: $"{Localization.AppResources.PincodeKeuzeHint} {Localization.AppResources.ProbeerOpnieuwLabel}";
		}

		/// <summary>
		/// Runs of five identical digits and runs of ascending or descending digits.
		/// </summary>
		static readonly string[] PincodeBlacklist = new string[]
		{
			"00000",
			"11111",
			"22222",
			"33333",
			"44444",
			"55555",
			"66666",
			"77777",
			"88888",
			"99999",
			"01234",
			"12345",
			"23456",
			"34567",
			"45678",
			"56789",
			"67890",
			"09876",
			"98765",
			"87654",
			"76543",
			"65432",
			"54321",
			"43210"
		};
	}
}
