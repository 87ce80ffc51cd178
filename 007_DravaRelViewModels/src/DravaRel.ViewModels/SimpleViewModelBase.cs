using System;
using System.Reactive;
using System.Reactive.Disposables;
using DravaRel.Models;
using DravaRel.Utils;
using DravaRel.Utils.Logging;
using DravaRel.ViewModels.Services;
using Prism.Navigation;

namespace DravaRel.ViewModels
{
    public abstract class SimpleViewModelBase : ExtendedBindableObject
    {
        /// <summary> Base class for all ViewModels </summary>
        /// <param name="model"> model </param>
        /// <param name="services"> shortcuts to provide easy access to global commonly used functions</param>
        protected SimpleViewModelBase(IModel model, IServices services)
        {
            // Only the constructor rejects null; the public setters below accept any value.
            Model = model ?? throw new ArgumentNullException(nameof(model));
            Services = services ?? throw new ArgumentNullException(nameof(services));
        }

        /// <summary>
        /// En lijstje met subscriptions die zichzelf opruimen.
        /// </summary>
        internal CompositeDisposable Subscriptions { get; } = new CompositeDisposable();

        // Backing fields
        IModel? mc;
        IServices? me;

        public IModel Model { get => mc; set
            {
                // Assigning an equal value raises no PropertyChanged.
                if (Equals(mc, value)) return;
                mc = value;
                OnPropertyChanged(nameof(Model));
            }
        }

        public IServices Services { get => me; set {
                if (Equals(me, value)) return;
                me = value;
                OnPropertyChanged(nameof(Services));
            }
        }

        public abstract IObservable<Unit> Initialize(INavigationParameters parameters);

        /// <summary>
        /// Clear disposes every subscription but keeps the collection usable, so the view model can
        /// subscribe again after this.
        /// </summary>
        public virtual void Unsubscribe()
        {
            Subscriptions.Clear();
        }

        /// <summary>
        /// Get the name of the corresponding view
        /// for the supplied viewModel type parameter.
        /// </summary>
        /// <typeparam name="T"> type of ViewModel, cannot be ViewModelBase.
        /// `ViewModel` should be suffix of ViewModel name,
        /// which will be replace with `Page` in the returned type name. </typeparam>
        /// <returns>name of the corresponding viewmodel</returns>
        internal static string GetViewName<T>() where T : ViewModelBase
        {
            var type = typeof(T);
            // Cuts the last nine characters without checking them, so "LoginViewModel" becomes
            // "LoginPage". A type name shorter than nine characters throws
            // ArgumentOutOfRangeException.
            var viewName = type.Name.Substring(0, type.Name.Length - "ViewModel".Length) + "Page";

            return viewName;
        }
    }
}
