/*
 * Shows the welcome carousel, whose pages are built in the constructor, and keeps the status bar
 * color in step with the visible page. A change of CarouselPosition raises
 * CarouselPositionSelected, whose command sets the status bar to the current page's color.
 * Continue stores the app version for the active account, resets the status bar color and closes
 * the modal page, in that order.
 */
using DravaRel.Models;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Common;
using Prism.Navigation;
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Web;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;
using static DravaRel.ViewModels.Commands;

namespace DravaRel.ViewModels
{
    public class WelcomeViewModel : ViewModelBase
    {
        private readonly IActivityService activityService;

        private int _carouselpostion;

        /// <summary>
        /// The editable list stays private. The view binds to the read-only wrapper over it, which
        /// reflects any pages added here.
        /// </summary>
        private readonly ObservableCollection<WelcomeCarouselPageViewModel> welcomeCarouselPages = new ObservableCollection<WelcomeCarouselPageViewModel>();

        public WelcomeViewModel(Models.IModel model, IServices services, IActivityService activityService) : base(model, services)
        {
            this.activityService = activityService ?? throw new ArgumentNullException(nameof(activityService));

            welcomeCarouselPages.Add(new WelcomeCarouselPageViewModel(
                title: "Lesregistraties met swipen",
                text: "Leerlingen kunnen nu gemakkelijker absent of te laat gemeld worden door middel van een swipe op het registratiescherm. Swipe de leerling naar links en tik op de registratie om deze direct te verwerken.",
                image: "welcome_swipe.png",
                color: Color.FromHex("#f4de8a")
                ));

            WelcomeCarouselPages = new ReadOnlyObservableCollection<WelcomeCarouselPageViewModel>(welcomeCarouselPages);
        }

        public ReadOnlyObservableCollection<WelcomeCarouselPageViewModel> WelcomeCarouselPages { get; }

        public int CarouselPosition
        {
            get => _carouselpostion;
            set
            {
                if (_carouselpostion == value) return;
                _carouselpostion = value;
                // Raising the command property makes the view fetch a new command, whose action
                // reads the position at the moment it runs.
                OnPropertyChanged(nameof(CarouselPositionSelected));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// CarouselPosition indexes the page list directly, so it must lie between 0 and the page
        /// count minus one. With the single page added above, only 0 works.
        /// </summary>
        public ICommand CarouselPositionSelected => new Command(() => activityService.SetStatusBarColor(welcomeCarouselPages[CarouselPosition].Color));

        public ICommand ContinueCommand => GetLogCommand(OnContinueClicked, null, nameof(ContinueCommand));

        /// <summary>
        /// With the one page added in the constructor this is false.
        /// </summary>
        public bool HasMultiplePages => WelcomeCarouselPages.Count > 1;

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            return Observable.Return(Unit.Default);
        }

        private async Task OnContinueClicked()
        {
            // The version update is awaited first, so an exception here stops the color reset and
            // the navigation, and the page stays open.
            await Model.Accounts.UpdateLastKnownAppVersion(Model.Accounts.ActiveUserAccount);
            activityService.SetStatusBarColor(Color.FromHex("#016695"));
            await Services.UI.NavigationService.GoBackAsync(useModalNavigation: true, animated: true);
        }
    }
}
