/*
 * Backs the main tabbed page. It registers itself in the container as the tab-selection callback
 * and tracks whether the active account may read message recipients. On arrival it opens a welcome
 * page modally when the active account is not up to date.
 */
using System;
using System.Linq.Expressions;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Interfaces;
using DravaRel.ViewModels.Localization;
using DravaRel.ViewModels.Services;
using Prism.Ioc;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace DravaRel.ViewModels
{
    public class MainViewModel : ViewModelBase, ITabPageSetSelectedTabCallback
    {
        public MainViewModel(
            IModel model,
            IServices services,
            IContainerRegistry container)
            : base(model, services)
        {
            // Registered as an instance, so code that resolves ITabPageSetSelectedTabCallback
            // reaches this view model and its InvokeSetSelectedTab.
            container.RegisterInstance<ITabPageSetSelectedTabCallback>(this);
            UpdateBerichtenPrivilege(Model.Accounts.ActiveUserAccount);
        }

        public TimeSpan TimeTillBackToStart => TimeSpan.FromHours(1);

        public Action<int> InvokeSetSelectedTab { get; set; }

        public bool HasBerichtenPrivilege { get; internal set; } = true;

        public void ActivateStartPageAsActivePage()
        {
            // After more than an hour away, for example 61 minutes of TimeSlept, the first tab is
            // selected; nothing happens until the view has set InvokeSetSelectedTab.
            if (TimeSlept > TimeTillBackToStart)
            {
                InvokeSetSelectedTab?.Invoke(0);
            }
        }

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            return Observable.Return(Unit.Default);
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            if (!Model.Accounts.IsAccountUpToDate(Model.Accounts.ActiveUserAccount))
            {
                // Started without awaiting, so OnNavigatedTo does not wait for the welcome page.
                Observable.StartAsync(ShowWelcomePage);
            }

            UpdateBerichtenPrivilege(Model.Accounts.ActiveUserAccount);
        }

        private void UpdateBerichtenPrivilege(UserAccount account)
        {
            // With no active account, the privilege defaults to true.
            HasBerichtenPrivilege = account?.HasPrivilege(PrivilegeName.MessageRecipients, AccessType.Read) ?? true;
        }

        private async Task ShowWelcomePage()
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                await Task.Delay(300);
            }

            await Services.UI.NavigationService.NavigateAsync(GetViewName<WelcomeViewModel>(), useModalNavigation: true);
        }
    }
}
