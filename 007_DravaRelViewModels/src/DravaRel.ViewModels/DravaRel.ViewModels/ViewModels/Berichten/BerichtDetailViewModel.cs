/*
 * View model for showing one Bericht in detail. Initialize takes the Bericht from the navigation
 * parameters and subscribes to its receiver, copy, blind-copy and attachment collections, so the
 * joined receiver strings and the attachment view models follow changes to those lists. It then
 * returns an observable that loads details and attachments and, when connected, calls
 * SetBerichtGelezen. IsBusy is set while that sequence and the reply navigation run, and both
 * commands check it before executing. All subscriptions go into Subscriptions, so they are
 * disposed together with the view model's other subscriptions.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using DynamicData;
using DynamicData.Binding;
using DravaRel.Models;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Berichten;
using DravaRel.Models.Entities.Contacten;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;

namespace DravaRel.ViewModels
{
    public class BerichtDetailViewModel : ViewModelBase
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsBusy;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Bericht mBericht;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mHasReceiversExpanded;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mIsAanOuder;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mCanReply;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mAlleOntvangers;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mOntvangers;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mKopieOntvangers;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string mBlindeKopieOntvangers;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ReadOnlyObservableCollection<BijlageViewModel> mBijlagen;

        public BerichtDetailViewModel(IModel model, IServices services) : base(model, services)
        {
        }

        public bool IsBusy
        {
            get => mIsBusy;
            internal set
            {
                if(mIsBusy == value)
                    return;
                mIsBusy = value;
                // Both command properties build their command with a !IsBusy check, so notifying
                // them makes bindings re-read the commands and evaluate that check again.
                OnPropertyChanged(nameof(ToggleReceiversExpantionCommand));
                OnPropertyChanged(nameof(ReplyCommand));
                OnPropertyChanged();
            }
        }

        public Bericht Bericht
        {
            get => mBericht;
            internal set
            {
                if (Equals(mBericht, value))
                    return;
                mBericht = value;
                OnPropertyChanged();
            }
        }

        public bool HasReceiversExpanded
        {
            get => mHasReceiversExpanded;
            internal set
            {
                if(mHasReceiversExpanded == value)
                    return;
                mHasReceiversExpanded = value;
                // HasBccReceiversExpanded is derived from this flag, so it is notified along with
                // it; the toggle command is re-read as well.
                OnPropertyChanged(nameof(HasBccReceiversExpanded));
                OnPropertyChanged(nameof(ToggleReceiversExpantionCommand));
                OnPropertyChanged();
            }
        }

        public bool IsAanOuder
        {
            get => mIsAanOuder;
            internal set
            {
                if (mIsAanOuder == value)
                    return;
                mIsAanOuder = value;
                OnPropertyChanged();
            }
        }

        public bool CanReply
        {
            get => mCanReply;
            internal set
            {
                if (mCanReply == value)
                    return;
                mCanReply = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// True only when the receivers are expanded and the blind-copy text has visible
        /// characters; expanded with BlindeKopieOntvangers "" or "  " gives false.
        /// </summary>
        public bool HasBccReceiversExpanded => HasReceiversExpanded && !string.IsNullOrWhiteSpace(BlindeKopieOntvangers);

        public ICommand ToggleReceiversExpantionCommand => Commands.GetLogCommand(OnToggleReceiversExpantionClicked, () => !IsBusy);

        public ICommand ReplyCommand => Commands.GetLogCommand(OnReplyClicked, () => !IsBusy);

        public string AlleOntvangers
        {
            get => mAlleOntvangers;
            internal set
            {
                if (string.Equals(mAlleOntvangers, value, StringComparison.Ordinal))
                    return;
                mAlleOntvangers = value;
                OnPropertyChanged();
            }
        }

        public string Ontvangers
        {
            get => mOntvangers;
            internal set
            {
                if (string.Equals(mOntvangers, value, StringComparison.Ordinal))
                    return;
                mOntvangers = value;
                OnPropertyChanged();
            }
        }

        public string KopieOntvangers
        {
            get => mKopieOntvangers;
            internal set
            {
                if (string.Equals(mKopieOntvangers, value, StringComparison.Ordinal))
                    return;
                mKopieOntvangers = value;
                OnPropertyChanged();
            }
        }

        public string BlindeKopieOntvangers
        {
            get => mBlindeKopieOntvangers;
            internal set
            {
                if (string.Equals(mBlindeKopieOntvangers, value, StringComparison.Ordinal))
                    return;
                mBlindeKopieOntvangers = value;
                // The derived HasBccReceiversExpanded is notified because it reads this text.
                OnPropertyChanged(nameof(HasBccReceiversExpanded));
                OnPropertyChanged();
            }
        }

        public ReadOnlyObservableCollection<BijlageViewModel> Bijlagen
        {
            get => mBijlagen;
            internal set
            {
                // Compares against the getter, which returns the same field, so setting the same
                // collection instance raises nothing.
                if (Equals(Bijlagen, value))
                    return;
                mBijlagen = value;
                OnPropertyChanged();
            }
        }

        public override IObservable<Unit> Initialize(Prism.Navigation.INavigationParameters parameters)
        {
            // When "refresh" is absent, refresh stays false and is passed on as false to both
            // Extend calls below.
            parameters.TryGetValue("refresh", out bool refresh);
            // Without a "bericht" parameter nothing is set, and a single Unit is returned that
            // completes at once.
            if (parameters.TryGetValue("bericht", out Bericht parameter))
            {
                IsBusy = true;
                Bericht = parameter;
                // Seeds the flag from the current receivers. The OnItemAdded subscription further
                // down only ORs in receivers added later, so removing a receiver never turns the
                // flag back to false.
                IsAanOuder = Bericht.Ontvangers.Any(o => o.IsAanOuder);
                CanReply = Model.Accounts.ActiveUserAccount.HasPrivilege(PrivilegeName.Messaging);
                // Each list becomes a change set keyed by the item's hash code. The three streams
                // are each used twice: once for their own joined string and once in the merged
                // AlleOntvangers stream.
                var ontvangerChanges = Bericht.Ontvangers.ToObservableChangeSet(x => x.GetHashCode());
                var kopieOntvangerChanges = Bericht.KopieOntvangers.ToObservableChangeSet(x => x.GetHashCode());
                var blindeKopieOntvangerChanges = Bericht.BlindeKopieOntvangers.ToObservableChangeSet(x => x.GetHashCode());
                ontvangerChanges.StringJoin(", ").Subscribe(o => Ontvangers = o).DisposeWith(Subscriptions);
                kopieOntvangerChanges.StringJoin(", ").Subscribe(o => KopieOntvangers = o).DisposeWith(Subscriptions);
                blindeKopieOntvangerChanges.StringJoin(", ").Subscribe(o => BlindeKopieOntvangers = o).DisposeWith(Subscriptions);
                ontvangerChanges.OnItemAdded(ontvanger => IsAanOuder |= ontvanger.IsAanOuder).Subscribe().DisposeWith(Subscriptions);
                // Merging the three change streams makes AlleOntvangers cover receivers, copies
                // and blind copies in one string.
                new[] { ontvangerChanges, kopieOntvangerChanges, blindeKopieOntvangerChanges }.Merge().StringJoin(", ").Subscribe(all => AlleOntvangers = all).DisposeWith(Subscriptions);
                // Each attachment is wrapped in a BijlageViewModel. Bind with a reset threshold of
                // 25 fills a read-only collection, and DisposeMany disposes the wrappers when they
                // are removed or when the pipeline is disposed.
                Bericht.Bijlagen.ToObservableChangeSet(x => x.GetHashCode())
                    .Transform(bijlage => new BijlageViewModel(Model, Services, bijlage))
                    .Bind(out var bijlagen, 25)
                    .DisposeMany()
                    .Subscribe()
                    .DisposeWith(Subscriptions);
                // Bind assigns bijlagen while the chain above is built, so it can be published
                // here straight away.
                Bijlagen = bijlagen;
                // Concat subscribes to these one after another, so details load before attachments
                // and SetBerichtGelezen runs last. Observable.If checks IsConnected only when its
                // turn comes; if not connected, it completes without calling SetBerichtGelezen.
                var results = new[]
                {
                    Model.Berichten.ExtendBerichtWithDetails(Bericht, refresh),
                    Model.Berichten.ExtendBerichtWithBijlagen(Bericht, refresh),
                    Observable.If(() => Services.Connectivity.IsConnected, Model.Berichten.SetBerichtGelezen(Bericht)),
                };
                // IsBusy, set true above, is reset on the main thread once this chained sequence
                // has finished.
                return Observable.Concat(results).FinallyOnMainThread(() => IsBusy = false);
            }
            return Observable.Return(Unit.Default);
        }

        private Task OnToggleReceiversExpantionClicked()
        {
            // Only flips the flag; the returned task is already completed.
            HasReceiversExpanded = !HasReceiversExpanded;
            return Task.CompletedTask;
        }

        private async Task OnReplyClicked()
        {
            // While IsBusy is true, both commands report they cannot execute, so a second tap
            // cannot start another navigation.
            IsBusy = true;
            // The current Bericht is passed under the "replyTo" key, and IsBusy is cleared only
            // after NavigateAsync has finished.
            await Services.UI.NavigationService.NavigateAsync(GetViewName<NewBerichtViewModel>(), new Prism.Navigation.NavigationParameters { { "replyTo", Bericht } }, true, true);
            IsBusy = false;
        }
    }
}
