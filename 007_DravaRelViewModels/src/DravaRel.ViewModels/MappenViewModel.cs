/*
 * Shows the list of message folders. Initialize reloads them when a "refresh" parameter is passed
 * or when nothing has been loaded yet. After the update completes on the main thread, the busy
 * flag is cleared and the folder collection is assigned. On the very first load, the view then
 * jumps straight into Model.Berichten.PostvakIn. Selecting a folder navigates to the
 * BerichtenViewModel view and passes the folder as "BerichtMap".
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DravaRel.Models;
using DravaRel.Models.Entities.Berichten;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using Xamarin.Forms.Internals;

namespace DravaRel.ViewModels
{
    public class MappenViewModel : ViewModelBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadOnlyObservableCollection<Map> _mappen;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _isBusyRefreshing;

        public MappenViewModel(IModel model, IServices services) : base(model, services) { }

        public ReadOnlyObservableCollection<Map> Mappen
        {
            get => _mappen;
            internal set
            {
                if (Equals(Mappen, value)) return;
                _mappen = value;
                OnPropertyChanged();
            }
        }

        public bool IsBusyRefreshing
        {
            get => _isBusyRefreshing;
            private set
            {
                if (_isBusyRefreshing == value) return;
                _isBusyRefreshing = value;
                OnPropertyChanged();
            }
        }

        public ICommand MapSelectedCommand => Commands.GetLogCommand<Map>(NavigateToMail);

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // A present "refresh" entry always triggers an update, even when it is false. In that
            // case forceRefresh is false and no spinner is shown. With no entry and folders
            // already loaded, nothing is reloaded.
            if (parameters.TryGetValue<bool>("refresh", out var forceRefresh) || Mappen == null)
            {
                // The refresh indicator is shown only for a forced refresh.
                IsBusyRefreshing = forceRefresh;
                return Model.Berichten.UpdateMappen(forceRefresh).FinallyOnMainThread(async () =>
                {
                    IsBusyRefreshing = false;

                    // This is captured before Mappen is assigned, so the automatic navigation
                    // happens only once.
                    var isUninitialized = Mappen == null;
                    // Once set, the same collection instance is kept across later refreshes.
                    Mappen = Mappen ?? Model.Berichten.Mappen;

                    if (isUninitialized && Model.Berichten.PostvakIn != null)
                    {
                        // The incoming parameters, including "refresh", are passed on to the
                        // detail page.
                        await NavigateToDetail(Model.Berichten.PostvakIn, parameters);
                    }
                });
            }
            else
            {
                return Observable.Return(Unit.Default);
            }
        }

        private async Task NavigateToDetail(Map map, INavigationParameters extraParams)
        {
            var parameters = new NavigationParameters {{"BerichtMap", map}};
            // The extra entries are added after "BerichtMap"; a null set of extras is skipped.
            extraParams?.ForEach(p => parameters.Add(p.Key, p.Value));
            await Services.UI.NavigationService.NavigateAsync(GetViewName<BerichtenViewModel>(), parameters);
        }

        private async Task NavigateToMail(Map map)
        {
            // Navigation from a manual folder selection carries no extra parameters.
            await NavigateToDetail(map, NavigationParams.Empty);
        }
    }
}
