/*
 * First change-pin step: checks the entered pin against the account's current pin. A match resets
 * the failed-attempt count and sends a new choice step back as the flow state; a mismatch counts
 * toward the attempt limit.
 */
using DravaRel.Models.Entities.Accounts;
using System.Threading.Tasks;

namespace DravaRel.ViewModels
{
	public class PincodeWijzigenInvoeren : PincodeWijzigenBase
	{
		public PincodeWijzigenInvoeren(UserAccount userAccount) : base(userAccount)
		{
			Title = Localization.AppResources.PincodeWijzigenLabel;

			PincodeViewProperties = new PincodeInvoerenProperties(userAccount)
			{
				Message = Localization.AppResources.HuidigePincodeInvoerenMessage
			};
		}

		public override async Task OnValidPin()
		{
			await Model.Accounts.ResetFailedPinAttempts(UserAccount);
			await NavigateBack(new PincodeWijzigenKeuze(UserAccount), true);
		}

		public override async Task OnInvalidPin()
		{
			await OnUserEnteredInvalidPin(UserAccount);
		}

	}
}
