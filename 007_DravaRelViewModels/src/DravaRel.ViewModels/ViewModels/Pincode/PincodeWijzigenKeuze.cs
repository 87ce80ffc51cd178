/*
 * Second change-pin step: the user picks a new pin under the choice rules, and a valid choice
 * opens a confirmation step that must repeat that pin.
 */
using DravaRel.Models.Entities.Accounts;
using System.Threading.Tasks;

namespace DravaRel.ViewModels
{
	public class PincodeWijzigenKeuze : PincodeWijzigenBase
	{
		public PincodeWijzigenKeuze(UserAccount userAccount) : base(userAccount)
		{
			Title = Localization.AppResources.PincodeWijzigenLabel;

			PincodeViewProperties = new PincodeKeuzeProperties(userAccount)
			{
				Message = Localization.AppResources.NieuwePincodeKeuzeMessage
			};
		}

		public override async Task OnValidPin()
		{
			await NavigateTo(new PincodeWijzigenControle(UserAccount, PincodeViewProperties.Pincode));
		}
	}
}
