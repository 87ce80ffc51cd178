/*
 * Base for page view models that ties Prism navigation and app lifecycle callbacks to
 * initialization, refresh and PIN code authentication. Navigation parameters decide the path: a
 * Refresh or GoBack key re-runs IInitialize.Initialize, which initializes this view model and
 * every nested child concurrently, while a PincodeFlow key opens the PIN code page. OnSleep and
 * OnResume share the static LastSleepTime, so a long enough sleep sends the user through
 * authentication on resume. Child view models are registered by type, and Destroy unsubscribes the
 * whole tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using Prism.AppModel;
using Prism.Navigation;

namespace DravaRel.ViewModels
{
    public abstract class ViewModelBase : SimpleViewModelBase, IViewModel, IApplicationLifecycleAware,
        IDestructible, INavigatedAware, IInitialize
    {
        /// <summary>
        /// ViewModel base type
        /// </summary>
        /// <param name="model">Het model van dit viewmodel</param>
        /// <param name="services">De services dit model bevat</param>
        protected ViewModelBase(IModel model, IServices services) : base(model, services)
        {
        }

        /// <summary>
        /// Keyed by runtime type, so one child per type. Adding a second child of the same type
        /// makes Dictionary.Add throw, and GetChildViewModel&lt;T&gt; throws KeyNotFoundException
        /// for a type never added.
        /// </summary>
        private readonly Dictionary<Type, IChildViewModel> children = new Dictionary<Type, IChildViewModel>();
        public static DateTime LastSleepTime { get; internal set; }
        /// <summary>
        /// Flattened depth-first and rebuilt on each access: a child A that is itself a
        /// ViewModelBase holding B yields [A, B].
        /// </summary>
        private ImmutableList<IChildViewModel> AllChildViewModels => children.Values.SelectMany(ChildViewModels).ToImmutableList();
        /// <summary>
        /// Executing re-runs initialization with Refresh = true, so the Refresh key makes the
        /// parameters count as a refresh.
        /// </summary>
        public System.Windows.Input.ICommand RefreshCommand => Commands.GetLogCommand(() =>
        {
            ((IInitialize) this).Initialize(new NavigationParameters{{NavigationParams.Refresh, true}});

            return Task.CompletedTask;
        });

        private SnackbarData? mf;
        public SnackbarData? SnackbarData { get => mf; protected set {
                if (Equals(mf, value)) return;
                mf = value;
                OnPropertyChanged(nameof(SnackbarData));
            }
        }

        private bool mg = false;
        public bool IsActionButtonVisible { get=> mg; internal set {
                if (mg == value) return;
                mg = value;
                OnPropertyChanged(nameof(IsActionButtonVisible));
            }
        }

        /// <summary>
        /// LastSleepTime is static, so this measures from the most recent OnSleep of any view
        /// model.
        /// </summary>
        protected TimeSpan TimeSlept => AppDateTime.Now - LastSleepTime;

        /// <summary>
        /// Sleeping happens when OnSleep is called and ended with OnResume
        /// </summary>
        public virtual void OnResume()
        {
            // The lifted comparison is false when no Pincode config exists. Otherwise, with a
            // 120-second limit, 150 seconds asleep and an active account, this picks PincodeFlow
            // with a new AuthenticateViewModel. Any other case picks "refresh" = false, which
            // OnNavigatedTo treats as a refresh.
            var (paramaterKey, parameterValue) =
                Services.Application.Config.Pincode?.TimeTillPinRequired < TimeSlept &&
                Model.Accounts.ActiveUserAccount != null
                    ? (NavigationParams.PincodeFlow, new AuthenticateViewModel(Model.Accounts.ActiveUserAccount)
                        as object)
                    : ("refresh", false);

            OnNavigatedTo(new NavigationParameters {{paramaterKey, parameterValue}});
        }

        public virtual void OnSleep()
        {
            LastSleepTime = AppDateTime.Now;
        }

        void IInitialize.Initialize(INavigationParameters parameters)
        {
            LogPageEvent(nameof(Initialize), Services.UI.NavigationService.GetNavigationUriPath());
            // While an authenticate request is in the parameters, only the PincodeWrapperViewModel
            // initializes; other pages skip loading.
            if (!parameters.TryGetAuthenticateParam(out var vm) || this is PincodeWrapperViewModel)
            {
                var initialize = Initialize(parameters);
                var initializeChildren = AllChildViewModels.Select(c => c.Initialize(parameters));

                // The parent's and every descendant's Initialize observables are merged and
                // subscribed together, so they run concurrently and errors go to
                // SubscribeDefaultOnError.
                new[] { initialize }
                    .Concat(initializeChildren)
                    .Merge()
                    .SubscribeDefaultOnError(Services);
            }
        }

        // App navigates away from page
        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        // Page is shown
        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
            LogPageEvent(nameof(OnNavigatedTo), Services.UI.NavigationService.GetNavigationUriPath());

            // Only the presence of Refresh or GoBack counts, not their values, so NormalRefresh
            // (Refresh = false) still triggers initialization.
            if (HandleAsBackNavigation(parameters))
            {
                ((IInitialize) this).Initialize(parameters);
            }

            if (parameters.TryGetValue(NavigationParams.ShowSnackbar, out SnackbarData? snackbarData))
            {
                SnackbarData = snackbarData;
            }

            // StartAsync starts the PIN code navigation right away without awaiting it.
            if (parameters.TryGetAuthenticateParam(out var auth))
                Observable.StartAsync(() => HandlePincodeInvoeren(auth));
        }

        public void Destroy()
        {
            Unsubscribe();
            // Unsubscribes every descendant child, not just the direct children.
            AllChildViewModels.ForEach(c => c.Unsubscribe());
        }

        protected void AddChildViewModel(IChildViewModel childViewModel)
        {
            if (childViewModel == null)
            {
                throw new ArgumentNullException(nameof(childViewModel));
            }

            children.Add(childViewModel.GetType(), childViewModel);
        }

        protected T GetChildViewModel<T>() where T : IChildViewModel => (T) children[typeof(T)];

        protected IObservable<bool> Authenticate(string? title = null)
        {
            // AsyncSubject emits its single value only once completed, and replays it to late
            // subscribers.
            var subject = new AsyncSubject<bool>();
            // FromAsync defers navigation until subscription. SelectMany then waits for the
            // subject, which emits true from the first callback and false from the second.
            // Requires an active user account.
            return Observable.FromAsync(() => HandlePincodeInvoeren(new AuthenticateActionViewModel(Model.Accounts.ActiveUserAccount!,
                    () =>
                    {
                        subject.OnNext(true);
                        subject.OnCompleted();

                        return Task.CompletedTask;
                    },
                    () =>
                    {
                        subject.OnNext(false);
                        subject.OnCompleted();

                        return Task.CompletedTask;
                    }, title), true)
            ).SelectMany(a => subject);
        }

        protected async Task HandlePincodeInvoeren(AuthenticateViewModel request, bool animated = false)
        {
            // GetViewName turns PincodeWrapperViewModel into "PincodeWrapperPage", and the request
            // travels under PincodeFlow.
            await Services.UI.NavigationService.NavigateAsync(GetViewName<PincodeWrapperViewModel>() ?? "",
                new NavigationParameters { { NavigationParams.PincodeFlow, request } }, true, animated);
        }

        private void LogPageEvent(string eventName, string typeName)
        {
            Services.Logger.TrackEvent($"{eventName} {typeName}");
        }

        private bool HandleAsBackNavigation(INavigationParameters parameters)
        {
            return parameters.ContainsKey(NavigationParams.Refresh) || parameters.ContainsKey(NavigationParams.GoBack);
        }

        /// <summary>
        /// Recursive: a child that is a ViewModelBase is followed by all its descendants, while any
        /// other child stands alone.
        /// </summary>
        internal static IEnumerable<IChildViewModel> ChildViewModels(IChildViewModel child) =>
            (child as ViewModelBase)?.children.Values.SelectMany(ChildViewModels) is {} grandChildren
                ? new[]{ child }.Concat(grandChildren)
                : new[]{ child };
    }
}
