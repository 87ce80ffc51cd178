/*
 * Shows one notice passed in through the navigation parameters. It exposes the notice, whether it
 * has an owner and a comma-joined recipient text, then loads further details and marks the notice
 * read while IsBusy is set. Without that parameter, initialization completes at once and every
 * property keeps its default.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using DravaRel.Models;
using DravaRel.Models.Entities.Mededelingen;
using DravaRel.Models.Extensions;
using DravaRel.ViewModels.Extensions;
using DravaRel.ViewModels.Services;
using Prism.Navigation;

namespace DravaRel.ViewModels
{
    public class MededelingDetailViewModel : ViewModelBase
    {
        public MededelingDetailViewModel(
            IModel model, IServices services)
            : base (model, services)
        {}

        public bool IsBusy
        {
            get => isBusy;
            internal set
            {
                // Change notification is raised only on a real change, so bindings are not
                // refreshed when the same value is set again.
                if (isBusy == value) return;

                isBusy = value;
                OnPropertyChanged();
            }
        }
        bool isBusy;

        public Mededeling Mededeling
        {
            get => mededeling;
            internal set
            {
                if (Equals(mededeling, value)) return;

                mededeling = value;
                OnPropertyChanged();
            }
        }
        Mededeling mededeling;

        public bool HasEigenaar
        {
            get => hasEigenaar;
            private set
            {
                if (hasEigenaar == value) return;

                hasEigenaar = value;
                OnPropertyChanged();
            }
        }
        bool hasEigenaar;

        public string Ontvangers
        {
            get => ontvangers;
            internal set
            {
                if (string.Equals(ontvangers, value, StringComparison.Ordinal)) return;

                ontvangers = value;
                OnPropertyChanged();
            }
        }
        string ontvangers;

        public override IObservable<Unit> Initialize(INavigationParameters parameters)
        {
            if (parameters.TryGetValue(ParamKeys.Mededeling, out Mededeling mededelingParam))
            {
                IsBusy = true; 
                Mededeling = mededelingParam;
                // Computed once from the passed notice, so it does not follow later changes to
                // Eigenaar.
                HasEigenaar = Mededeling.Eigenaar != null;

                // Recipients' descriptions are joined with ", ", giving for example "A, B". The
                // assignment runs on the main thread, and the subscription is tied to
                // Subscriptions so it ends with the view model.
                Mededeling
                    .Ontvangers
                    .StringJoin(d => d.Omschrijving, ", ")
                    .DoOnMainThread(res => Ontvangers = res)
                    .Subscribe()
                    .DisposeWith(Subscriptions);

                // Concat starts marking the notice read only after detail loading completes, so an
                // error while loading details ends the sequence before the notice is marked read.
                // IsBusy is cleared on the main thread once the combined sequence ends.
                return Model.Mededelingen
                    .ExtendMededelingWithDetails(Mededeling)
                    .Concat(Model.Mededelingen.SetMededelingGelezen(mededelingParam, true))
                    .FinallyOnMainThread(() => IsBusy = false);
            }

            return Observable.Return(Unit.Default);
        }
    }
}
