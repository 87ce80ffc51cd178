/*
 * Keeps a collection of TypeEntry values that UpdateVerantwoordingTypesAsync refreshes from the
 * repo, while Types exposes it read-only.
 */
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Repos;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive;
using ReactiveUI;

namespace DravaRel.Models.Providers
{
    public class Verantwoordingen : IVerantwoordingen
    {
        private readonly IVerantwoordingenRepo verantwoordingenRepo;

        private readonly ObservableCollection<TypeEntry> types = new ObservableCollection<TypeEntry>();

        public Verantwoordingen(IVerantwoordingenRepo verantwoordingenRepo)
        {
            this.verantwoordingenRepo = verantwoordingenRepo ?? throw new ArgumentNullException(nameof(verantwoordingenRepo));
        }

        /// <summary>
        /// Each access builds a new read-only wrapper over the same backing collection, so changes
        /// show through every wrapper.
        /// </summary>
        public ReadOnlyObservableCollection<TypeEntry> Types => new ReadOnlyObservableCollection<TypeEntry>(types);

        public IObservable<Unit> UpdateVerantwoordingTypesAsync(bool forceRefresh = false)
        {
            // Results move to the main thread before being merged, so the collection changes
            // there; the lambda's types parameter is the fetched list and this.types is the field.
            return verantwoordingenRepo.GetVerantwoordingTypesAsync(forceRefresh)
                .ObserveOn(RxApp.MainThreadScheduler)
                .Select(types => types.MergeWith(this.types));
        }
    }
}
