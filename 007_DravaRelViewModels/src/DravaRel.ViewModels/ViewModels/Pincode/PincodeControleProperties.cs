/*
 * Validation settings for a confirmation step: a pin is valid only when it equals the pin given to
 * the constructor, and a failed match replaces the hint with a retry message.
 */
using DravaRel.Models.Entities.Accounts;
using System;

namespace DravaRel.ViewModels
{
	public class PincodeControleProperties : PincodeViewProperties
	{
		readonly string pincodeToValidate;

		public PincodeControleProperties(UserAccount userAccount, string pincodeToValidate) : base(userAccount)
		{
			Message = Localization.AppResources.PincodeControleMessage;
			this.pincodeToValidate = pincodeToValidate;
		}

		public override bool ValidatePincode(string pincode)
		{
			// An empty or null expected pin rejects every input.
			return !String.IsNullOrEmpty(pincodeToValidate) && pincodeToValidate == pincode;
		}

		public override void UpdateOnError()
		{
			Hint = $"{Localization.AppResources.PincodeControleHint} {Localization.AppResources.ProbeerOpnieuwLabel}";
		}
	}
}
