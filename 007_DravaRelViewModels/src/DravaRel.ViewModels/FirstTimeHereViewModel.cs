/*
 * Shows a first-run screen. Its continue action records, for the active account, that the
 * first-time hint has been shown and then closes the modal page. Initialization has nothing to
 * load and completes with a single Unit.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.ViewModels.Services;
using Prism.Navigation;

namespace DravaRel.ViewModels
{
    public class FirstTimeHereViewModel : ViewModelBase
    {
        public FirstTimeHereViewModel(
            IModel model, IServices services) : base(model, services)
        {}

        public ICommand ContinueCommand =>
            Commands.GetLogCommand(OnContinueClicked);   

        public override IObservable<Unit> Initialize(INavigationParameters parameters) =>
            Observable.Return(Unit.Default);

        private async Task OnContinueClicked()
        {
            // The hint is recorded before the page closes, so the stored flag does not depend on
            // navigation succeeding afterwards.
            await Model.Accounts.SetHintTypeShown(Model.Accounts.ActiveUserAccount, HintTypesShown.FirstTimeHere);
            await Services.UI.NavigationService.GoBackAsync(useModalNavigation:true);
        }
    }
}
