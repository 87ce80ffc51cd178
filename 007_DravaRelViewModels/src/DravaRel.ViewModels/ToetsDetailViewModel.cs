using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.ViewModels.Extensions;
using DravaRel.Models;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.ViewModels.Localization;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using Xamarin.Essentials;
using DynamicData.Binding;
using DynamicData.Kernel;
using ReactiveUI;

namespace DravaRel.ViewModels
{
    public partial class ToetsDetailViewModel : ViewModelBase
    {
        private Toets toets;
        private bool isBusy;
        private string title;
        private bool isConnected;

        /// <summary>
        ///     Initializes a new instance of the <see cref="ToetsDetailViewModel" /> class.
		/// </summary>
		public ToetsDetailViewModel(IModel model, IServices services, ToetsDetailResultatenViewModel toetsDetailResultatenViewModel) : base(model, services)
        {
            // Keeps IsConnected current. NewHerkansingCommand and the choice of dialog in
            // NavigateToNextScreen depend on it.
            this.SetupAndDisposeConnectivity(vm => vm.IsConnected);

            // The child view model is required; a null one throws during construction.
            AddChildViewModel(toetsDetailResultatenViewModel ?? throw new ArgumentNullException(nameof(toetsDetailResultatenViewModel)));

            // Update Commands availability for some data updates
            Observable.Merge(this.WhenValueChanged(vm => vm.Toets.CanFinalize).ToUnit(), this.WhenValueChanged(vm => vm.Toets.CanDelete).ToUnit())
                .Subscribe(_ =>
                {
                    // Re-raising the command properties makes the view read CanExecute again,
                    // which checks CanFinalize and CanDelete.
                    RaisePropertyChanged(() => FinalizeCommand);
                    RaisePropertyChanged(() => DeleteCommand);
                })
                .DisposeWith(Subscriptions);
        }

        /// <summary>
        ///     View Model corresponding to the result list of this toets.
		/// </summary>
		public ToetsDetailResultatenViewModel ToetsDetailResultatenViewModel => GetChildViewModel<ToetsDetailResultatenViewModel>();

        /// <summary>
        ///     Event for when the user wants to access the Toets Resultaten.
        /// </summary>
        public ICommand ToetsResultatenCommand => Commands.GetLogCommand(() => OnToetsResultatenClicked(), () => !IsBusy, nameof(ToetsResultatenCommand));

        /// <summary>
        ///     Event to navigate to the NewToetsViewModel.
		/// </summary>
		public ICommand NewHerkansingCommand => Commands.GetLogCommand(() => Services.UI.NavigationService.NavigateAsync(GetViewName<NewToetsViewModel>(), new NavigationParameters { { "toets", Toets } }, true), () => IsConnected && Toets?.MagOnderliggendeAanmaken == true, nameof(NewHerkansingCommand));

        /// <summary>
        ///     Event for when the user wants to access the Toets Omschrijving.
        /// </summary>
        public ICommand ToetsOmschrijvingCommand => Commands.GetLogCommand(() => Services.UI.NavigationService.NavigateAsync(GetViewName<ReaderViewModel>(), new NavigationParameters { { "toets", Toets } }, true), null, nameof(ToetsOmschrijvingCommand));

        /// <summary>
        ///     Event for when the user wants to Finalize the Toets.
        /// </summary>
        public ICommand FinalizeCommand => Commands.GetLogCommand(() => OnAfrondenClicked(), () => !IsBusy && Toets?.CanFinalize == true, nameof(FinalizeCommand));

        /// <summary>
        ///     Event for when the user wants to Delete the Toets.
        /// </summary>
        public ICommand DeleteCommand => Commands.GetLogCommand(() => OnDeleteClicked(), () => !IsBusy && Toets?.CanDelete == true, nameof(DeleteCommand));

        /// <summary>
        /// Gets the Toets.
        /// </summary>
        public Toets Toets
        {
            get => toets;
            private set
            {
                if (Equals(toets, value))
                {
                    return;
                }

                // Every command whose CanExecute or action reads Toets is re-raised.
                toets = value;
                OnPropertyChanged(nameof(ToetsResultatenCommand));
                OnPropertyChanged(nameof(NewHerkansingCommand));
                OnPropertyChanged(nameof(ToetsOmschrijvingCommand));
                OnPropertyChanged(nameof(FinalizeCommand));
                OnPropertyChanged(nameof(DeleteCommand));
                OnPropertyChanged(nameof(Toets));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is busy.
        /// </summary>
        public bool IsBusy
        {
            get => isBusy;
            private set
            {
                if (isBusy == value)
                {
                    return;
                }

                // Re-raises the commands whose CanExecute checks IsBusy.
                isBusy = value;
                OnPropertyChanged(nameof(ToetsResultatenCommand));
                OnPropertyChanged(nameof(FinalizeCommand));
                OnPropertyChanged(nameof(DeleteCommand));
                OnPropertyChanged(nameof(IsBusy));
            }
        }

        /// <summary>
        /// Gets the title of this ToetsDetailViewModel.
        /// </summary>
        public string Title
        {
            get => title;
            private set
            {
                if (string.Equals(title, value, StringComparison.Ordinal))
                {
                    return;
                }

                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is connected to the internet.
        /// </summary>
        public bool IsConnected
        {
            get => isConnected;
            internal set
            {
                if (isConnected == value)
                {
                    return;
                }

                isConnected = value;
                OnPropertyChanged(nameof(ToetsResultatenCommand));
                OnPropertyChanged(nameof(NewHerkansingCommand));
                OnPropertyChanged(nameof(IsConnected));
            }
        }

        /// <inheritdoc />
        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // Without a "toets" parameter, Toets keeps its previous value.
            if (parameters.TryGetValue("toets", out Toets toets))
            {
                Toets = toets;
                Title = AppResources.TestLabel;
            }

            // Set synchronously, so the commands are disabled before Busy schedules the same
            // assignment on the main thread.
            IsBusy = true;

            // Get the toets before we even have arrived at this screen
            var observable = Model.Toetsen.ExtendToetsWithKoppelingen(Toets)
                .Concat(Observable.Merge(Model.Toetsen.ExtendToetsWithDetails(Toets), Model.Toetsen.ExtendToetsWithDeelnemers(Toets)));

            // when we directly want to navigate to the score screen, do this after the toets is loaded
            if (parameters.ContainsKey("autoNavigate") || (parameters.ContainsKey("toets") && Toets.IsInThePast && !Toets.IsGepubliceerd))
            {
                // Concat makes navigation wait until every load has completed. It only happens for
                // "autoNavigate", or for a toets passed in that is in the past and not published.
                observable = observable.Concat(Observable.FromAsync(() => NavigateToNextScreen()));
            }

            return Busy(observable);
        }

        private IObservable<Unit> OnToetsResultatenClicked()
        {
            // Koppelingen are reloaded so that the navigation target follows the current link
            // status. Errors go to the default handler.
            return Model.Toetsen.ExtendToetsWithKoppelingen(Toets)
                .Concat(Observable.FromAsync(() => NavigateToNextScreen()))
                .CatchDefaultOnError(Services);
        }

        /// <summary>
        /// Deletes only after the dialog returns true. Cancelling completes without any action.
        /// </summary>
        private IObservable<Unit> OnDeleteClicked() => Observable.FromAsync(() => DeleteToetsConfirmationDialog()).Where(delete => delete).SelectMany(_ => ModelAction(toets => Model.Toetsen.DeleteToets(toets), new SnackbarData(AppResources.ToetsDeleted)));

        private IObservable<Unit> ModelAction(Func<Toets, IObservable<Unit>> func, SnackbarData snackbarData)
        {
            // Waits for the last value, or for completion when there is none. It then goes back
            // and hands the snackbar to the previous page.
            return func(Toets).LastOrDefaultAsync()
                .SelectMany(_ => Services.UI.NavigationService.GoBackAsync(new NavigationParameters { { "showSnackbar", snackbarData } })).ToUnit();
        }

        private Task<bool> DeleteToetsConfirmationDialog() => Services.UI.DialogService.DisplayAlertAsync(() => AppResources.DeleteToetsTitle, () => AppResources.DeleteToetsText, () => AppResources.DeleteLabel, () => AppResources.CancelLabel);

        private IObservable<Unit> Busy<T>(IObservable<T> work)
        {
            // IsBusy is set on the main thread before the work is subscribed. Errors go to the
            // default handler, and IsBusy is reset after the work terminates.
            return Observable.Start(() => IsBusy = true, RxApp.MainThreadScheduler).SelectMany(_ => work).CatchDefaultOnError(Services).FinallyOnMainThread(() => IsBusy = false);
        }

        private Task NavigateToNextScreen()
        {
            // CheckKoppelingStatus picks one of the three targets. When it yields no value, a
            // dialog is shown: "not possible" when online, the no-internet dialog when offline.
            return Toets.CheckKoppelingStatus
            (
                gekoppeldFunc: NavigateGekoppeld(),
                nietGekoppeldEnkeleStudieFunc: NavigateNietGekoppeldEnkeleStudie(),
                nietGekoppeldMeerdereStudiesFunc: NavigateNietGekoppeldMeerdereStudies()
            )
            .ValueOr(() => IsConnected ? NavigateNotPossibleDialog() : Services.UI.DialogService.ShowNoInternetDialog());
        }

        /// <summary>
        ///     Function for navigating to the score screen when <see cref="Toets.Koppelingen" /> is not empty.
        /// </summary>
        private Func<IList<Koppeling>, Task> NavigateGekoppeld() => koppelingen => Navigate<ToetsResultatenViewModel>(Toets);

        /// <summary>
        ///     Function for navigating to the link screen when <see cref="Toets.Koppelingen" /> is not empty and there is only one studie.
        /// </summary>
        private Func<Koppeling, Task> NavigateNietGekoppeldEnkeleStudie() => nietGekoppeldeKoppeling => Navigate<ToetsKoppelenStudieViewModel>(Toets, true, false, nietGekoppeldeKoppeling);

        /// <summary>
        ///     Function for navigating to the link screen when <see cref="Toets.Koppelingen" /> is not empty and there are multiple studies.
        /// </summary>
        private Func<IList<Koppeling>, Task> NavigateNietGekoppeldMeerdereStudies() => nietGekoppeldeKoppeling => Navigate<ToetsKoppelenViewModel>(Toets, true, true);

        private Task Navigate<T>(Toets toets, bool modal = false, bool asNavPage = false, Koppeling? koppeling = null)
            where T : ViewModelBase
        {
            INavigationParameters navParam = new NavigationParameters { { "toets", toets } };

            if (koppeling != null)
            {
                navParam.Add("koppeling", koppeling);
            }

            // The "NavigationPage/" prefix shows the target inside a NavigationPage. A koppeling
            // is only passed along when one was given.
            string viewname = asNavPage ? "NavigationPage/" + GetViewName<T>() : GetViewName<T>();
            return Services.UI.NavigationService.NavigateAsync(viewname, navParam, modal);
        }

        private Task NavigateNotPossibleDialog() => Services.UI.DialogService.DisplayAlertAsync(() => AppResources.CijferinvoerNotPossible, () => AppResources.CijferinvoerNotPossibleReason, () => AppResources.ButtonOk);
    }
}
