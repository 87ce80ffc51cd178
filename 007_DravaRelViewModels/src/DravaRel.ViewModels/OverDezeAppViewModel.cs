/*
 * Backs the about screen: it shows the app version, read once in the constructor, and opens tapped
 * links on the device. LinkClickCommand is disabled while IsBusy is true. IsBusy is set and
 * cleared within one synchronous call, so that window lasts only as long as DeviceOpenUri.
 */
using DravaRel.Models;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;


namespace DravaRel.ViewModels
{
	public class OverDezeAppViewModel : ViewModelBase
	{
		private string versionNumber;
		private bool isBusy;
		public OverDezeAppViewModel(IModel model, IServices services) : base(model, services)
		{
			VersionNumber = Services.DeviceInfo.GetAppVersion();
		}
		public string VersionNumber
		{
			get => versionNumber;
			private set
			{
				if (string.Equals(versionNumber, value, StringComparison.Ordinal)) return;
				versionNumber = value;
				OnPropertyChanged(nameof(VersionNumber));
			}
		}
		public bool IsBusy
		{
			get => isBusy;
			private set
			{
				if (isBusy == value) return;
				isBusy = value;
				// The getter builds a new command on every read. Announcing a change makes the
				// binding fetch a fresh command and re-check canExecute.
				OnPropertyChanged(nameof(LinkClickCommand));
				OnPropertyChanged();
			}
		}

		public ICommand LinkClickCommand => Commands.GetLogCommand<string>(url => OnLinkClicked(url), url => !IsBusy, nameof(LinkClickCommand));
		
		public override IObservable<Unit> Initialize(INavigationParameters parameters)
		{
			return Observable.Return(Unit.Default);
		}

		private Task OnLinkClicked(string url)
		{
			IsBusy = true;
			// Null or empty links open nothing; they only set and clear the busy flag.
			if (!string.IsNullOrEmpty(url))
			{
				Services.UI.NavigationService.DeviceOpenUri(new Uri(url));
			}
			IsBusy = false;
			return Task.CompletedTask;
		}
	}
}
