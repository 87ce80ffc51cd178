/*
 * Shared base for the two pin-creation steps, adding a resume rule. After more than 30 seconds in
 * the background, the identity connection for the account is revoked and the app is reset, reusing
 * the account for the next login.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using Prism.Services;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
	public abstract class PincodeAanmakenBase : PincodeViewModelBase
	{
		protected PincodeAanmakenBase(UserAccount userAccount) : base(userAccount)
		{}
		public override async System.Threading.Tasks.Task OnResume(TimeSpan timeSlept)
		{
			var timeTillAppReset = TimeSpan.FromSeconds(30.0);
			// The comparison is strict: 45 seconds asleep triggers the reset, but exactly 30 does
			// not.
			if (timeTillAppReset < timeSlept)
			{
				await Iam.RevokeIamConnection(UserAccount.RefreshToken).DefaultLogOnException();
				await Services.Application.ResetApplication(LoginOptions.ReuseAccount(UserAccount));
			}
		}
	}
}
