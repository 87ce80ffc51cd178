/*
 * Shows a survey in a web view and closes it once the survey is finished. Initialize reads app and
 * device details and folds them into the query string of Url, which the view binds to. When the
 * web view navigates to an address containing the close address, NavigatingCommand becomes
 * executable: it pops this page and shows a thank-you alert.
 */
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
	public class FeedbackViewModel : ViewModelBase
	{
		private string appVersie;
		private string platformNaam;
		private string platformVersie;
		private string model;
		private string url;
		public FeedbackViewModel(Models.IModel model, IServices services) : base(model, services)
		{}
		public string Url
		{
			get => url;
			private set
			{
				if (string.Equals(url, value, StringComparison.Ordinal)) return;
				url = value;
				OnPropertyChanged();
			}
		}
		public ICommand CloseFeedbackCommand => new Command(
			execute: async () => await GoBack()
		);

		public ICommand NavigatingCommand => new Command<string>(
			execute: async url => { await NavigateBackAndShowDialog(); },
			canExecute: url => url.Contains(CloseUrl())
		);

		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			appVersie = Services.DeviceInfo.GetAppVersion();
			platformNaam = Services.DeviceInfo.GetPlatformName();
			platformVersie = Services.DeviceInfo.GetPlatformVersion();
			model = Services.DeviceInfo.GetModel();
			// The four fields must be set before this line, because SurveyUri reads them. Example:
			// version 1.2, platform Android 13 and model X1 give the base, then /r/ and the id,
			// then ?appversie=1.2&platformnaam=Android&platformversie=13&model=X1.
			Url = SurveyUri();
			return Observable.Return(Unit.Default);
		}

		private async Task GoBack()
		{
			await Services.UI.NavigationService.GoBackAsync();
		}

		private async Task NavigateBackAndShowDialog()
		{
			// Going back first means the alert appears over the previous page rather than over the
			// survey.
			await GoBack();
			await Services.UI.DialogService.DisplayAlertAsync(() => AppResources.FeedbackThanx, null, () => AppResources.ButtonOk);
		}

		private string CloseUrl() => "https://nl.surveymonkey.com/r/close-window/";
		private string SurveyBaseUri() => "https://nl.surveymonkey.com";
		private string SurveyId() => "YOUR_SURVEY_ID";
		private string SurveyQueryParam() => "/r/" + SurveyId()
			+ "?appversie=" + appVersie
			+ "&platformnaam=" + platformNaam
			+ "&platformversie=" + platformVersie
			+ "&model=" + model;
		private string SurveyUri() => SurveyBaseUri() + SurveyQueryParam();
	}
}
