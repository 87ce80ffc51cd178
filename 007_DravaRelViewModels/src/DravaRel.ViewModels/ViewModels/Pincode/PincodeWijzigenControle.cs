/*
 * Final change-pin step: the user re-enters the chosen pin, which must equal the one passed in. On
 * success, the account and the new pin are sent back in a PincodeDone state.
 */
using DravaRel.Models.Entities.Accounts;
using System.Threading.Tasks;

namespace DravaRel.ViewModels
{
	public class PincodeWijzigenControle : PincodeWijzigenBase
	{
		public PincodeWijzigenControle(UserAccount userAccount, string pincodeToValidate) : base(userAccount)
		{
			Title = Localization.AppResources.PincodeWijzigenLabel;

			PincodeViewProperties = new PincodeControleProperties(userAccount, pincodeToValidate)
			{
				// so label keeps empty instead of having size 0 and shifting everything
				Hint = string.Empty,
			};
			IsModal = false;
		}

		public override async Task OnValidPin()
		{
			await NavigateBack(new PincodeDone((UserAccount, PincodeViewProperties.Pincode)), true);
		}
	}
}
