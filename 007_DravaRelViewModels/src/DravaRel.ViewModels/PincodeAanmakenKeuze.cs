/*
 * First pin-creation step: once the entered pin is valid, it moves on to PincodeAanmakenControle
 * and passes along the pin to be confirmed.
 */
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using System.Threading.Tasks;

namespace DravaRel.ViewModels
{
	public class PincodeAanmakenKeuze : PincodeAanmakenBase
	{
		public PincodeAanmakenKeuze(UserAccount userAccount) : base(userAccount)
		{
			Title = AppResources.PincodeKeuzeLabel;
			PincodeViewProperties = new PincodeKeuzeProperties(userAccount);
		}
		public override Task OnValidPin() => NavigateTo(new PincodeAanmakenControle(UserAccount, PincodeViewProperties.Pincode));
	}
}
