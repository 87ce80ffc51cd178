/*
 * Keeps an in-memory list of announcements for the active user's employee record in step with the
 * repository and exposes it read-only. Each call reads ActiveUserAccount.Medewerker through a
 * null-forgiving operator, so an active account must exist first. Repository results are moved to
 * the main thread before the collection or the passed-in objects change, so bound views see
 * changes there.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using DravaRel.Models.Repos;
using DravaRel.Models.Entities.Mededelingen;
using DravaRel.Models.Extensions;
using ReactiveUI;
using Splat;

namespace DravaRel.Models.Providers {
    public class Mededelingen : IMededelingen
    {
        private readonly IMededelingenRepo mededelingenRepo;
        private readonly IAccounts accounts;

        private readonly ObservableCollection<Mededeling> mededelingenCollection = new ObservableCollection<Mededeling>();
        /// <summary>
        /// Each read builds a new read-only wrapper over the same underlying collection.
        /// </summary>
        public ReadOnlyObservableCollection<Mededeling> MededelingenCollection =>
            new ReadOnlyObservableCollection<Mededeling>(this.mededelingenCollection);

        public Mededelingen(IMededelingenRepo mededelingenRepo, IAccounts accounts)
        {
            this.mededelingenRepo = mededelingenRepo ?? throw new ArgumentNullException(nameof(mededelingenRepo));
            this.accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
        }

        /// <summary>
        /// Fetched details are copied into the given instance, so existing references stay valid.
        /// </summary>
        public IObservable<Unit> ExtendMededelingWithDetails(Mededeling mededeling, bool forceRefresh = false)
            => this.mededelingenRepo.GetMededelingAsync(this.accounts.ActiveUserAccount!.Medewerker, mededeling, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(md => md.CopyProperties(mededeling));

        /// <summary>
        /// The fetched list is merged into the existing collection rather than replacing it.
        /// </summary>
        public IObservable<Unit> UpdateMededelingen(bool forceRefresh = false)
            => this.mededelingenRepo.GetMededelingenAsync(this.accounts.ActiveUserAccount!.Medewerker, forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select((IList<Mededeling> mededelingen) => mededelingen.MergeWith(this.mededelingenCollection));

        /// <summary>
        /// When the state already matches, the result completes empty without calling the
        /// repository.
        /// </summary>
        public IObservable<Unit> SetMededelingGelezen(Mededeling mededeling, bool gelezen)
                => Observable.If(() => !(mededeling.IsGelezen == gelezen),
                    Observable.Defer(() =>
                    {
                        // The clone goes to the repository; the original changes only once the
                        // update emits.
                        var newMededelingState = (Mededeling)mededeling.Clone();
                        newMededelingState.IsGelezen = gelezen;

                        return this.mededelingenRepo.UpdateMededeling(this.accounts.ActiveUserAccount!.Medewerker, newMededelingState)
                            .DoOnMainThread(_ => mededeling.IsGelezen = gelezen);
                    }));

    }
}
