/*
 * Second pin-creation step, where the user re-enters the pin and PincodeControleProperties checks
 * it against the first entry. On a match it navigates back with a PincodeDone holding the account
 * and the pin, which the settings screen then stores.
 */
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels.Localization;


namespace DravaRel.ViewModels
{
	public class PincodeAanmakenControle : PincodeAanmakenBase
	{
		public PincodeAanmakenControle(UserAccount userAccount, string pincodeToValidate) : base(userAccount)
		{
			Title = AppResources.PincodeControleLabel;
			PincodeViewProperties = new PincodeControleProperties(userAccount, pincodeToValidate);
			IsModal = false;
			CancelClickCommandIsVisible = true;
		}
		public override System.Threading.Tasks.Task OnValidPin()
		{
			return NavigateBack(new PincodeDone((UserAccount, PincodeViewProperties.Pincode)), true);
		}
	}

	
}
