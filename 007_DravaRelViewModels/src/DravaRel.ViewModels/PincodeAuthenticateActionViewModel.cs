/*
 * Pin or biometric prompt that runs a caller-supplied action afterwards. Leaving the page decides
 * the outcome. If the navigation parameters carry a PincodeDone under "PincodeFlow",
 * OnAuthenticated runs; otherwise OnCancelled runs. OnResume keeps the prompt, drops it, or
 * replaces it with a plain AuthenticateViewModel, depending on how long the app slept.
 */
using DravaRel.Models.Entities.Accounts;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace DravaRel.ViewModels
{
	public class AuthenticateActionViewModel : AuthenticateViewModel
	{
		private Func<Task> onAuthenticated;
		private Func<Task> onCancelled;
		public AuthenticateActionViewModel(UserAccount userAccount,
			Func<Task> onAuthenticated,
			Func<Task> onCancelled = null,
			string title = null) : base(userAccount)
		{
			CancelClickCommandIsVisible = true;
			OnAuthenticated = onAuthenticated;
			// Defaulting to a no-op means OnNavigatedFrom can always start OnCancelled.
			OnCancelled = onCancelled ?? (() => Task.CompletedTask);
			// A null title keeps the one the base constructor set.
			Title = title ?? Title;
		}
		public Func<Task> OnAuthenticated
		{
			get => onAuthenticated;
			internal set
			{
				if (Equals(OnAuthenticated, value)) return;
				onAuthenticated = value;
				OnPropertyChanged();
			}
		}
		public Func<Task> OnCancelled
		{
			get => onCancelled;
			internal set
			{
				if (Equals(OnCancelled, value)) return;
				onCancelled = value;
				OnPropertyChanged();
			}
		}

		public override async Task OnResume(TimeSpan timeSlept)
		{
			var timeTillPincodeFlowCancelled = Services.Application.Config.Pincode.TimeTillPincodeWijzigenFlowCancelled;
			var timeTillPinrequired = Services.Application.Config.Pincode.TimeTillPinRequired;
			// Worked case with limits of 1 and 5 minutes: 30 seconds runs the base resume, 3
			// minutes just closes this prompt, and 10 minutes replaces it with a plain
			// authentication screen. A sleep exactly equal to either limit fails the strict
			// comparisons and also lands on the replacement.
			if (timeSlept < timeTillPincodeFlowCancelled)
			{
				await base.OnResume(timeSlept);
			}
			else
			{
				if (timeTillPincodeFlowCancelled < timeSlept && timeSlept < timeTillPinrequired)
				{
					await Services.UI.NavigationService.GoBackAsync(useModalNavigation: IsModal);
				}
				else
				{
					await NavigateBack(new AuthenticateViewModel(UserAccount), animated: false);
				}
			}
		}
		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			// Ends any biometric prompt still open before the outcome callback starts.
			BiometricsCancellationSource.Cancel();
			if (parameters.TryGetValue<PincodeViewModelBase>("PincodeFlow", out var wijzigen) && wijzigen is PincodeDone)
			{
				Observable.StartAsync(OnAuthenticated);
			}
			else
			{
				Observable.StartAsync(OnCancelled);
			}
		}
	}
}
