/*
 * Base for the change-pin steps: shows the cancel button and decides what happens when the app
 * returns from the background.
 */
using System;
using DravaRel.Models.Entities.Accounts;
using Prism.Navigation;
using System.Threading.Tasks;

namespace DravaRel.ViewModels
{
	public abstract class PincodeWijzigenBase : PincodeViewModelBase
	{
		protected PincodeWijzigenBase(UserAccount userAccount) : base(userAccount)
		{
			CancelClickCommandIsVisible = true;
		}

		public override async void OnNavigatedTo(INavigationParameters parameters)
		{
			base.OnNavigatedTo(parameters);

			// An AuthenticateViewModel state received on arrival is passed further back without
			// animation.
			if (parameters.TryGetValue(NavigationParams.PincodeFlow, out PincodeViewModelBase nextPinState) &&
				nextPinState is AuthenticateViewModel auth)
			{
				await NavigateBack(auth, false);
			}
		}

		public override async Task OnResume(TimeSpan timeSlept)
		{
			TimeSpan timeTillPincodeWijzigenFlowCancelled = Services.Application.Config.Pincode.TimeTillPincodeWijzigenFlowCancelled;
			TimeSpan timeTillPinrequired = Services.Application.Config.Pincode.TimeTillPinRequired;

			// E.g. with a cancel time of 2 minutes and a pin time of 5: sleeping 1 minute keeps
			// the step, 3 minutes ends the flow with PincodeDone, and 6 minutes unwinds to
			// authentication.
			var action = timeSlept < timeTillPincodeWijzigenFlowCancelled
				? Task.CompletedTask
				: timeTillPincodeWijzigenFlowCancelled < timeSlept && timeSlept < timeTillPinrequired
					? NavigateBack(new PincodeDone(), true)
					: NavigateBack(new AuthenticateViewModel(UserAccount), false);

			await action;
		}
	}
}
