/*
 * Reads, posts and deletes verantwoordingen for an afspraak through a proxy and an object cache,
 * and reads terugkommaatregelen for a persoon over a period. Reads go through cache endpoints.
 * Verantwoordingen items have their redenen matched against the flattened redenen of the cached
 * types list. Post and delete call the proxy first, then switch to the main thread to edit the
 * deelnemer's and the afspraak's in-memory lists. Finally they write the afspraak and its
 * verantwoordingen back into the cache. Posting a multi-select reden also ensures a Present-type
 * verantwoording is in each edited list.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Agenda.Verantwoordingen;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Utils;
using DravaRel.Utils.Http.ServiceExceptions;
using DravaRel.Utils.Services;
using System;
    using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive;
    using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using System.Reactive.Subjects;
using ReactiveUI;
using TypeEntry = DravaRel.Models.Entities.Agenda.Verantwoordingen.TypeEntry;

namespace DravaRel.Models.Repos
{
    /// <summary>
    /// Caching and refresh behaviour come from BaseRepo, which receives the connectivity and object
    /// cache.
    /// </summary>
    public class VerantwoordingenRepo : BaseRepo, IVerantwoordingenRepo
    {
        private readonly IVerantwoordingenProxy verantwoordingenProxy;
        
        public VerantwoordingenRepo(IConnectivity connectivity, IObjectCache objectCache, IVerantwoordingenProxy verantwoordingen) : base(connectivity, objectCache)
        {
            // A null proxy fails at construction rather than on the first request.
            verantwoordingenProxy = verantwoordingen ?? throw new ArgumentNullException($"{nameof(verantwoordingen)}");
        }

        /// <summary>
        /// forceRefresh selects GetAndFetchLatest; otherwise GetOrFetch serves the cached list when
        /// present.
        /// </summary>
        public IObservable<IList<Verantwoordingen>> GetVerantwoordingenAsync(Afspraak afspraak, bool forceRefresh = false) =>
            Get(VerantwoordingenEndpoint(afspraak), forceRefresh ? RepoGetType.GetAndFetchLatest : RepoGetType.GetOrFetch)
                .SelectMany(async zenList =>
                {
                    // Types are always read with GetOrFetch, so a forced refresh of the list does
                    // not refetch types. SelectMany flattens the redenen of every type into one
                    // sequence.
                    var verantwoordingenReden = (await GetVerantwoordingTypes(RepoGetType.GetOrFetch)).SelectMany(t => t.Redenen);
                    foreach (var verantwoording in zenList.Items)
                    {
                        foreach (var verantwoordingItem in verantwoording.Items)
                        {
                            // Matching uses the == operator of the reden type. An item with no
                            // matching reden keeps its reden unchanged.
                            var reden = verantwoordingenReden.FirstOrDefault(r => r == verantwoordingItem.Reden);
                            if (reden != null)
                                reden.CopyProperties(verantwoordingItem.Reden, true);
                        }
                    }
                    return zenList.Items;
                });

            /// <summary>
            /// FetchLatest(forceRefresh) is applied to the endpoint before the cache call. The
            /// endpoint's URI is null when the persoon has no terugkommaatregelen link.
            /// </summary>
            public IObservable<IList<Terugkommaatregel>> GetTerugkommaatregelen(Persoon persoon, Period period, bool forceRefresh = false) =>
                ObjectCache.GetAndFetchLatest(TerugkommaatregelenEndpoint(persoon, period).FetchLatest(forceRefresh))
                    .Select(zenApiList => zenApiList.Items);
        
        
        public IObservable<Unit> PostVerantwoording(Afspraak afspraak, LeerlingDeelnemer deelnemer, Reden reden)
        {
            var content = new PostVerantwoording(deelnemer, reden);

            // The proxy result is the (verantwoordingId, cacheIdentifier) tuple used to build the
            // new verantwoording. ObserveOn moves the model edits onto the main thread.
            return Observable.FromAsync(() => verantwoordingenProxy.PostVerantwoording(VerantwoordingenEndpoint(afspraak).Uri, content))
                .ObserveOn(RxApp.MainThreadScheduler)
                .SelectMany(async response =>
                 {
                     // The afspraak's entry for this deelnemer is obtained before the parallel
                     // registrations are removed from the afspraak and the deelnemer.
                     var targetVerantwoording = afspraak.GetOrCreateVerantwoordingenForThisAfspraak(deelnemer);
                     afspraak.RemoveParallelRegistrationsFor(deelnemer);
                     deelnemer.RemoveParallelRegistrations();
                     // Each call builds its own Verantwoording, so the deelnemer list and the
                     // afspraak entry hold separate objects with the same id and reden.
                     await ApplyVerantwoordingenLogic(response, reden, deelnemer.VerantwoordingenInternal);
                     await ApplyVerantwoordingenLogic(response, reden, targetVerantwoording.ItemsInternal);
                     // Awaiting the merged observable yields its last Unit once both cache writes
                     // have finished.
                     return await MergeVerantwoordingenToCache(afspraak);
                 });
        }

            public IObservable<Unit> DeleteVerantwoording(Afspraak afspraak, LeerlingDeelnemer deelnemer, Verantwoording verantwoording)
            {
                // When the item has no self link, the URI is built from its Id.
                var url = verantwoording.Links.Self ?? DefaultDeleteVerantwoordingUri(verantwoording);

                // A ServiceNotFoundException becomes false, so an item already gone on the server
                // is still removed locally. Other errors end the stream before any local change.
                return Observable.FromAsync(() => verantwoordingenProxy.DeleteVerantwoording(url))
                    .Select(_ => true)
                    .Catch<bool, ServiceNotFoundException>(_ => Observable.Return(false))
                    .ObserveOn(RxApp.MainThreadScheduler)
                    .SelectMany(async wasPresentAtZen =>
                    {
                        var additionalVerantwoordingen = afspraak.GetOrCreateVerantwoordingenForThisAfspraak(deelnemer);
                        // The item is removed from both the deelnemer's list and the afspraak's
                        // entry, mirroring the two lists edited by PostVerantwoording.
                        deelnemer.VerantwoordingenInternal.Remove(verantwoording);
                        additionalVerantwoordingen.ItemsInternal.Remove(verantwoording);
                        return await MergeVerantwoordingenToCache(afspraak);
                    });
            }

        private async Task ApplyVerantwoordingenLogic(
            (int verantwoordingId, string cacheIdentifier) response,
            Reden selectedReden,
            IList<Verantwoording> verantwoordingenToEdit)
        {
            // A single-select reden replaces the whole list. A multi-select reden keeps the other
            // entries outside the filtered set.
            if (selectedReden.IsMultiSelect)
            {
                // Haal alle verantwoordingen weg ongeacht of ze multiselect zijn of niet, zolang het geen aanwezigheid verantwoording is
                var verantwoordingenToRemove = verantwoordingenToEdit.Where(v => v.Reden.IsMultiSelect || v.Reden.Type == RedenType.Present);
                verantwoordingenToEdit.RemoveMissing(verantwoordingenToRemove);
            }
            else
            {
                // Haal orig alle verantwoordingen weg
                verantwoordingenToEdit.Clear();
            }

            //Maak nieuwe verantwoording aan
            var verantwoording = new Verantwoording(response.verantwoordingId, selectedReden, response.cacheIdentifier);
            verantwoordingenToEdit.Add(verantwoording);

            // Example: with an empty list, choosing multi-select reden C gives [C, default
            // Present]. A single-select reden never gets a Present entry added.
            if (selectedReden.IsMultiSelect && !verantwoordingenToEdit.Any(v => v.Reden.Type == RedenType.Present))
            {
                //Een multi selecteerbare verantwoording heeft een present verantwoording nodig.
                var defaultReden = await GetDefaultActiefPresentReden();

                //Voeg present verantwoording toe
                verantwoordingenToEdit.Add(new Verantwoording() { Reden = defaultReden });
            }
        }

        /// <summary>
        /// Both cache writes run concurrently. Errors are turned into the default provider-cache
        /// result instead of reaching subscribers.
        /// </summary>
        private IObservable<Unit> MergeVerantwoordingenToCache(Afspraak afspraak) => Observable.Merge(ObjectCache.InsertObject(new Endpoint<Afspraak>(afspraak.Links.Self), afspraak),
            ObjectCache.EditItem(VerantwoordingenEndpoint(afspraak), ReplaceVerantwoordingenWith(afspraak)))
            .Catch(ObservableErrorExtensions.DefaultProviderCacheOnError<Unit>());

        private static Func<ZenApiList<Verantwoordingen>, ZenApiList<Verantwoordingen>> ReplaceVerantwoordingenWith(Afspraak afspraak)
        {
            return cacheList =>
            {
                // ToList copies the afspraak's current verantwoordingen, so the cached list does
                // not share the in-memory collection.
                cacheList.Items = afspraak.VerantwoordingenInternal.ToList();
                return cacheList;
            };
        }

        /// <summary>
        /// The bool is converted to a RepoGetType before reading the types.
        /// </summary>
        public IObservable<IList<TypeEntry>> GetVerantwoordingTypesAsync(bool forceRefresh = false) => GetVerantwoordingTypes(forceRefresh.GetAndFetch());

            /// <summary>
            /// Takes the first active Present type entry, then the first reden in it that is both
            /// active and standaard. That reden is null when none qualifies.
            /// </summary>
            public IObservable<Reden> GetDefaultActiefPresentReden() => GetVerantwoordingTypes(RepoGetType.GetOrFetch).Select(typeEntries => typeEntries.FirstOrDefault(typeEntry => typeEntry.Type == RedenType.Present
                                                                                                           && typeEntry.IsActief))
                .Select(types => types.Redenen.FirstOrDefault(type => type.IsActief
                                                                      && type.IsStandaard));

            /// <summary>
            /// Types use DataRefresh.Slow, in contrast to the Fast refresh of verantwoordingen
            /// lists.
            /// </summary>
            private IObservable<IList<TypeEntry>> GetVerantwoordingTypes(RepoGetType getType) =>
                Get(DefaultVerantwoordingRedenenTypesUri(), verantwoordingenProxy.VerantwoordingTypes, getType, DataRefresh.Slow).Select(zenList => zenList.Items);

        #region Uri Defaults

        internal static string DefaultDeleteVerantwoordingUri(Verantwoording verantwoording) => $"/api/medewerkers/afspraken/verantwoordingen/{verantwoording.Id}";

        internal static string DefaultVerantwoordingRedenenUri() => "/api/verantwoordingen";

        internal static string DefaultVerantwoordingRedenenTypesUri() => DefaultVerantwoordingRedenenUri() + "/types";

        /// <summary>
        /// Begin and End are formatted with ToZenDateString as query parameters. A missing link
        /// yields null instead of a URI.
        /// </summary>
        internal static string DefaultTerugkommaatregelenUri(Persoon persoon, Period period) =>
            persoon.Links.Terugkommaatregelen == null ? null : $"{persoon.Links.Terugkommaatregelen}?begin={period.Begin.ToZenDateString()}&einde={period.End.ToZenDateString()}";

        #endregion
        
        internal Endpoint<ZenApiList<Terugkommaatregel>> TerugkommaatregelenEndpoint(Persoon persoon, Period period) =>
            EndPoint(DefaultTerugkommaatregelenUri(persoon, period), verantwoordingenProxy.Terugkommaatregelen, DataRefresh.Normal);

        /// <summary>
        /// Falls back to a URI built from the afspraak Id when no verantwoordingen link is present.
        /// The list uses DataRefresh.Fast.
        /// </summary>
        internal Endpoint<ZenApiList<Verantwoordingen>> VerantwoordingenEndpoint(Afspraak afspraak) => EndPoint(afspraak.Links.Verantwoordingen ?? $"/api/medewerkers/afspraken/{afspraak.Id}/verantwoordingen",
            verantwoordingenProxy.Verantwoordingen, DataRefresh.Fast);
    }
}
