/*
 * Lists notices from the model as a sorted, bound collection and offers commands to open one or
 * toggle its read state. The first Initialize call builds the pipeline from the model's collection
 * into Mededelingen, and later calls reuse it. A Refresh parameter starts an update: true shows
 * the pull-to-refresh indicator, false shows the general busy flag. While a navigation or a toggle
 * runs, IsBusy disables both commands.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Mededelingen;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using Prism.Navigation;
using ReactiveUI;

namespace DravaRel.ViewModels
{
    public class MededelingenViewModel : ViewModelBase
    {
        public MededelingenViewModel(
            IModel model, IServices services) : base(model, services)
        {
            this.SetupAndDisposeConnectivity(
                @this => IsConnected);
        }

        #region Properties

        public bool IsBusy
        {
            get => isBusy;
            private set
            {
                if (isBusy == value) return;

                isBusy = value;
                // The command properties create a new command on every read. Raising change for
                // them makes bound controls fetch a fresh command and re-evaluate can-execute
                // against the new IsBusy value.
                OnPropertyChanged(nameof(MededelingSelectedCommand));
                OnPropertyChanged(nameof(MededelingGelezenSwitchCommand));
                OnPropertyChanged();
            }
        }
        bool isBusy;

        public bool IsBusyRefreshing
        {
            get => isBusyRefreshing;
            set
            {
                if (isBusyRefreshing == value) return;

                isBusyRefreshing = value;
                OnPropertyChanged();
            }
        }
        bool isBusyRefreshing;

        public bool IsConnected
        {
            get => isConnected;
            internal set
            {
                if (isConnected == value) return;

                isConnected = value;
                OnPropertyChanged();
            }
        }
        bool isConnected;

        public ReadOnlyObservableCollection<Mededeling> Mededelingen
        {
            get => mededelingen;
            internal set
            {
                if (Equals(mededelingen, value)) return;

                mededelingen = value;
                OnPropertyChanged();
            }
        }
        ReadOnlyObservableCollection<Mededeling> mededelingen;

        #endregion

        #region Commands

        /// <summary>
        /// Selection is refused while IsBusy is true, which prevents opening a second detail page
        /// during a navigation or toggle.
        /// </summary>
        public ICommand MededelingSelectedCommand => 
            Commands.GetLogCommand<Mededeling>(
                async (mededeling) => await NavigateToDetail(mededeling),
                mededeling => !IsBusy);

        public ICommand MededelingGelezenSwitchCommand =>
            Commands.GetLogCommand<Mededeling>(mededeling => SwitchMededelingGelezen(mededeling),
                mededeling => !IsBusy);

        #endregion
        
        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            // The null check ensures the pipeline and its binding are built only once, even when
            // Initialize runs again for a refresh.
            if (Mededelingen == null)
            {
                // Items are keyed by their hash code and sorted newest Begin first. In
                // DynamicData's Bind, 25 is the reset threshold: a batch of more than 25 changes
                // resets the bound list instead of applying each change. Each added item starts
                // its own detail load, and errors are logged rather than ending the pipeline.
                Model
                    .Mededelingen
                    .MededelingenCollection
                    .ToObservableChangeSet(x => x.GetHashCode())
                    .Sort(SortExpressionComparer<Mededeling>.Descending(m => m.Begin))
                    .Bind(out var mededelingenInList, 25)
                    .OnItemAdded(md =>
                        Model
                            .Mededelingen
                            .ExtendMededelingWithDetails(md)
                                .SubscribeLogOnError())
                    .Subscribe()
                    .DisposeWith(Subscriptions);

                Mededelingen = mededelingenInList;
            }

            if (parameters.TryGetValue(ParamKeys.Refresh, out bool refresh))
            {
                // Exactly one flag is set. Refresh true sets IsBusyRefreshing and clears IsBusy;
                // false does the reverse. Both flags are cleared once the update sequence ends.
                IsBusy = !refresh;
                IsBusyRefreshing = refresh;
                return Model.Mededelingen
                    .UpdateMededelingen(refresh)
                    .FinallyOnMainThread(() => 
                    {
                        IsBusy = false; 
                        IsBusyRefreshing = false; 
                    });
            }

            return Observable.Return(Unit.Default);
        }

        private async Task NavigateToDetail(Mededeling mededeling)
        {
            // IsBusy blocks both commands until the task returned by NavigateAsync completes, and
            // is cleared afterwards.
            IsBusy = true;

            await Services.UI.NavigationService.NavigateAsync(GetViewName<MededelingDetailViewModel>(),
                new NavigationParameters
                {
                    {ParamKeys.Mededeling, mededeling}
                });

            IsBusy = false;
        }

        private IObservable<Unit> SwitchMededelingGelezen(Mededeling mededeling)
        {
            // The notice's current read state is flipped, so a read notice becomes unread and an
            // unread one becomes read. CatchDefaultOnError handles errors with the services, and
            // IsBusy is cleared on the main thread when the sequence ends.
            IsBusy = true;

            return Model
                .Mededelingen
                .SetMededelingGelezen(mededeling, !mededeling.IsGelezen)
                .ObserveOn(RxApp.MainThreadScheduler)
                .FinallyOnMainThread(() => IsBusy = false)
                .CatchDefaultOnError(Services);
        }
    }
}
