/*
 * Settings for entering the existing pin: validation comes from the base, which compares against
 * the account's stored pin, and a failure shows a retry hint.
 */
using DravaRel.Models.Entities.Accounts;

namespace DravaRel.ViewModels
{
	public class PincodeInvoerenProperties : PincodeViewProperties
	{
		public PincodeInvoerenProperties(UserAccount userAccount) : base(userAccount)
		{
			Message = Localization.AppResources.PincodeInvoerenMessage;
		}

		public override void UpdateOnError()
		{
			Hint = $"{Localization.AppResources.ProbeerOpnieuwLabel} {Localization.AppResources.PincodeInvoerenErrorMessage}";
		}
	}
}
