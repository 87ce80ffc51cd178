/*
 * Result state passed back under "PincodeFlow" to end a pin flow. With no argument it only signals
 * success. EnteredNewPincode is true only when both an account and a new pin were given.
 */
using DravaRel.Models.Entities.Accounts;

namespace DravaRel.ViewModels
{
	public class PincodeDone : PincodeViewModelBase
	{
		public PincodeDone((UserAccount userAccount, string newPincode)? created = null) : base(created?.userAccount)
		{
			NewPincode = created?.newPincode;
		}
		public string NewPincode { get; }
		public bool EnteredNewPincode => UserAccount != null && NewPincode is object;
	}
}
