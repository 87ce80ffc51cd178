/*
 * Page view model that hosts one pincode step and forwards navigation, resume and back-button
 * events to it. The step arrives in the PincodeFlow parameter on the first initialization. It is
 * then connected to this page's model, services and identity access, and later initializations
 * keep it.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using DravaRel.Models;
using DravaRel.Models.Providers;
using DravaRel.Utils;
using Prism.AppModel;
using Prism.Navigation;
using DravaRel.ViewModels.Services;

namespace DravaRel.ViewModels
{
	public class PincodeWrapperViewModel : ViewModelBase, IModalViewModel
	{
		readonly IIdentityAccessManagement iam;
		PincodeViewModelBase pincodeViewModel;

		public PincodeWrapperViewModel(IModel model, IServices services, IIdentityAccessManagement iam) : base(model, services)
		{
			// Required because each hosted step receives it through Connect.
			this.iam = iam ?? throw new ArgumentNullException(nameof(iam));
		}

		public PincodeViewModelBase PincodeViewModel
		{
			get { return pincodeViewModel; }
			internal set
			{
				if (Equals(pincodeViewModel, value))
				{
					return;
				}
				pincodeViewModel = value;

				OnPropertyChanged();
			}
		}

		public override void OnNavigatedFrom(INavigationParameters parameters)
		{
			PincodeViewModel?.OnNavigatedFrom(parameters);
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			PincodeViewModel?.OnNavigatedTo(parameters);
		}

		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			parameters.TryGetValue(NavigationParams.PincodeFlow, out PincodeViewModelBase nextState);
			var first = PincodeViewModel == null;

			if (first)
			{
				// A missing state on the first call throws; later calls ignore the parameter for
				// this assignment.
				PincodeViewModel = nextState ?? throw new ArgumentException($"{nameof(PincodeWrapperViewModel)} requires a {nameof(PincodeViewModelBase)} as initial parameter.");
				PincodeViewModel.Connect(Model, Services, iam);
			}

			// first time state was not in navigationparams, otherwise it will be in navparams causing StackOverflow
			// since every navigation to pincode adds a new params::state
			PincodeViewModel.Initialize(first ? NavigationParams.Without(parameters, NavigationParams.PincodeFlow) : parameters);

			return Observable.Return(Unit.Default);
		}

		public override void OnResume()
		{
			// Passes the time spent asleep so the step can keep going, end the flow or
			// re-authenticate; the returned task is not awaited.
			PincodeViewModel.OnResume(TimeSlept);
		}

		public bool OnBackButtonPressed()
		{
			return PincodeViewModel.OnBackButtonPressed();
		}
	}
}
