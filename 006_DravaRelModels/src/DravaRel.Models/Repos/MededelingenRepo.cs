/*
 * Reads an employee's announcements, as a list or one at a time, through cached endpoints, and
 * writes edits to the server. The same announcement lives in two cache entries: the list under the
 * employee's announcements URI and the single item under its Self link. Fetching or updating a
 * single item also patches the matching entry inside the cached list, so the two stay in step.
 */
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Mededelingen;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;

namespace DravaRel.Models.Repos
{
    public class MededelingenRepo : BaseRepo, IMededelingenRepo
    {
        private readonly IMededelingenProxy mededelingenProxy;

        public MededelingenRepo(
            IConnectivity connectivity,
            IObjectCache objectCache,
            IMededelingenProxy mededelingenProxy)
            : base(connectivity, objectCache)
        {
            this.mededelingenProxy = mededelingenProxy ?? throw new ArgumentNullException(nameof(mededelingenProxy));
        }

        public IObservable<IList<Mededeling>> GetMededelingenAsync(Medewerker medewerker, bool forceRefresh = false)
        {
            return Get(MededelingenEndpoint(medewerker), forceRefresh.GetAndFetch()).Select(zenList => zenList.Items);
        }

        public IObservable<Mededeling> GetMededelingAsync(Medewerker medewerker, Mededeling mededeling, bool forceRefresh)
        {
            return Get(MededelingEndpoint(medewerker, mededeling), forceRefresh.GetAndFetch());
        }

        public IObservable<Unit> UpdateMededeling(Medewerker medewerker, Mededeling mededeling)
        {
            // FromAsync defers the PUT until subscription, so nothing happens unless the caller
            // subscribes. The cache is changed only after the PUT completes, and a failed PUT
            // leaves both entries untouched.
            return Observable.FromAsync(() => mededelingenProxy.PutMededeling(mededeling))
                 .SelectMany(_ =>
                 {
                     return Observable
                        .Merge(
                            // Update single item cache
                            ObjectCache.InsertObject(MededelingEndpoint(medewerker, mededeling), mededeling),
                            ObjectCache.EditItem(MededelingenEndpoint(medewerker), UpdateCachedMededeling(mededeling)).LastOrDefaultAsync());
                 });
        }

        internal static string MededelingenUri(Medewerker medewerker)
        {
            // A missing or whitespace-only link falls back to the default path.
            return !String.IsNullOrWhiteSpace(medewerker.Links.Mededelingen)
                ? medewerker.Links.Mededelingen
                : (DefaultMededelingenUri() ?? "");
        }

        internal static string DefaultMededelingenUri() => "/api/mededelingen";

        internal Endpoint<Mededeling> MededelingEndpoint(Medewerker medewerker, Mededeling mededeling)
        {
            // Through OnFetch, each fetched item is emitted only after the list-cache edit emits,
            // so the list entry is overwritten before the caller sees the new item.
            return EndPoint(mededeling.Links.Self, mededelingenProxy.GetMededeling, DataRefresh.Normal)
                .OnFetch(fetched => ObjectCache.EditItem(MededelingenEndpoint(medewerker), UpdateCachedMededeling(fetched)));
        }

        /// <summary>
        /// Finds the announcement in the cached list via EditItem and copies the new values into
        /// that existing object. The list is changed in place, and the same list instance is
        /// returned to be stored.
        /// </summary>
        static Func<ZenApiList<Mededeling>, ZenApiList<Mededeling>> UpdateCachedMededeling(Mededeling mededeling) => cacheList =>
        {
            cacheList.Items.EditItem(mededeling, toEdit => mededeling.CopyProperties(toEdit));
            return cacheList;
        };

        /// <summary>
        /// Endpoint gives Normal a five-day absolute expiration.
        /// </summary>
        Endpoint<ZenApiList<Mededeling>> MededelingenEndpoint(Medewerker medewerker)
        {
            return EndPoint(MededelingenUri(medewerker), mededelingenProxy.GetMededelingen, DataRefresh.Normal);
        }
    }
}
