/*
 * Reads person data (pupils, staff, parents, contact and address details, registrations, birthday
 * lists and photos) through IPersonenProxy. Most reads hand a link or path and a proxy method to
 * the BaseRepo helpers Get or EndPoint, which also work with the IObjectCache and connectivity
 * given to the base constructor. These reads return observables, while the two paged searches
 * await the proxy directly and return a total count with one page of items. Contact details,
 * address details and photos chain a catch step for ForbiddenException or ServiceNotFoundException
 * that also receives ObjectCache and the same link.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Personen;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Models.Repos;
using DravaRel.Utils;
using DravaRel.Utils.Http.ServiceExceptions;
using DravaRel.Utils.Services;

namespace DravaRel.Models.Repos
{
    public class PersonenRepo : BaseRepo, IPersonenRepo
    {
        /// <summary>
        /// This is the only data source the repo calls, either itself or through the base helpers.
        /// </summary>
        private readonly IPersonenProxy personenProxy;

        public PersonenRepo(IConnectivity connectivity,
            IObjectCache objectCache,
            IPersonenProxy personenProxy)
            : base(connectivity, objectCache)
        {
            // A null proxy is rejected at construction, so reads never start without one.
            this.personenProxy = personenProxy ?? throw new ArgumentNullException(nameof(personenProxy));
        }

        public IObservable<Leerling> GetLeerling(Leerling leerling, bool forceFetch = false)
        {
            // The pupil's own self link is the request path, GetAndFetch turns forceFetch into the
            // fetch mode, and DataRefresh.Normal is the refresh rate.
            return Get<Leerling>(leerling.Links.Self, personenProxy.GetLeerlingAsync, forceFetch.GetAndFetch(), DataRefresh.Normal);
        }

        public IObservable<IList<Leerling>> GetJarigenAsync(bool forceFetch = false)
        {
            // Unlike the Get-based reads, this goes through JarigenEndpoint and FetchLatest, with
            // forceFetch first passed through OncePerDay, and only the Items of each list are
            // emitted.
            return
                ObjectCache.GetAndFetchLatest(JarigenEndpoint().FetchLatest(OncePerDay(forceFetch)))
                    .Select(x => x.Items);
        }

        public IObservable<List<ContactgegevenBase>> GetContactgegevens(Persoon persoon, bool forceFetch = false)
        {
            // The Contactgegevens link is both the request path and the link given with
            // ObjectCache to the ForbiddenException catch step, so the catch works on the same
            // link as the read, and the wrapper is unwrapped to Items last.
            return Get(persoon.Links.Contactgegevens, personenProxy.GetContactgegevens, forceFetch.GetAndFetch(), DataRefresh.Normal)
                .CatchAndInsertEmptyList<ContactgegevenBase, ForbiddenException>(ObjectCache, persoon.Links.Contactgegevens)
                .Select(zenApiList => zenApiList.Items);
        }

        public IObservable<List<Adresgegevens>> GetAdresgegevens(Persoon persoon, bool forceFetch = false)
        {
            return Get(persoon.Links.Adresgegevens, personenProxy.GetAdresgegevensAsync, forceFetch.GetAndFetch(), DataRefresh.Normal)
                .CatchAndInsertEmptyList<Adresgegevens, ForbiddenException>(ObjectCache, persoon.Links.Adresgegevens)
                .Select(zenApiList => zenApiList.Items);
        }

        public IObservable<IList<Ouder>> GetOuders(Leerling leerling, bool forceFetch = false)
        {
            // The Id step sits inside Select, so it runs again on every list the observable emits.
            return Get(leerling.Links.Ouders, personenProxy.GetOudersAsync, forceFetch.GetAndFetch(), DataRefresh.Normal)
                .Select(zenApiList =>
                {
                    foreach (var ouder in zenApiList.Items)
                    {
                        var o = ouder;
                        // Each parent's Id is overwritten with the integer StripIntFromLastSegment
                        // reads from its self link, and a parent with no Links gets 0.
                        o.Id = ouder.Links?.Self.StripIntFromLastSegment() ?? 0;
                    }

                    return zenApiList.Items;
                });
        }

        public IObservable<IList<Aanmelding>> GetAanmeldingen(Leerling leerling, bool forceFetch = false)
        {
            // This mirrors GetJarigenAsync but uses the pupil's Aanmeldingen link, and forceFetch
            // reaches FetchLatest unchanged.
            return ObjectCache.GetAndFetchLatest(AanmeldingenEndpoint(leerling).FetchLatest(forceFetch))
                .Select(a => a.Items);
        }

        public async Task<(int totaalAantalMedewerkers, IList<Medewerker> medewerkers)> GetMedewerkersAsync(string searchText, int pageSize, int skip)
        {
            // The cache helpers are bypassed: each call awaits the proxy once, and a failing
            // request surfaces as a faulted task.
            var result = await personenProxy.GetMedewerkersAsync(MedewerkersSearchUri(searchText, pageSize, skip));

            // TotalCount travels with the page so callers can work out from pageSize and skip how
            // many items remain.
            return (result.TotalCount, result.Items);
        }
        
        public async Task<(int totaalAantalLeerlingen, IList<Leerling> leerlingen)> GetLeerlingenAsync(string searchText, int pageSize, int skip)
        {
            // The pattern matches GetMedewerkersAsync but uses the pupil search path.
            var result = await personenProxy.GetLeerlingenAsync(LeerlingenSearchUri(searchText, pageSize, skip));

            return (result.TotalCount, result.Items);
        }

        public IObservable<byte[]> GetFotoAsync(Persoon persoon, bool forceRefresh = false)
        {
            // Defer postpones the type check until subscription, so each subscriber gets its own
            // photo read.
            return Observable.Defer(() =>
            {
                switch (persoon)
                {
                    case Leerling leerling:
                        return GetFotoAsync(leerling.Links.Foto, forceRefresh);
                    case Medewerker medewerker:
                        return GetFotoAsync(medewerker.Links.Foto, forceRefresh);
                    case Entities.Contacten.ContactPersoon contactpersoon:
                        return GetFotoAsync(contactpersoon.Links.Foto, forceRefresh);
                    // A null person or any other Persoon type emits a single null instead of
                    // failing.
                    default:
                        return Observable.Return<byte[]>(null);
                }
            });
        }

        public IObservable<Medewerker> GetMedewerker(Medewerker medewerker, bool forceRefresh = false)
        {
            return Get(medewerker.Links.Self, personenProxy.GetMedewerkerAsync, forceRefresh.GetAndFetch(), DataRefresh.Normal);
        }

        internal static string DefaultMedwerkersSearchUri() => $"/api/medewerkers/zoeken";
        
        /// <summary>
        /// For example, MedewerkersSearchUri("jan", 20, 40) gives
        /// /api/medewerkers/zoeken?q=jan&amp;top=20&amp;skip=40, with searchText placed in the
        /// query as given.
        /// </summary>
        internal static string MedewerkersSearchUri(string searchText, int pageSize, int skip) => $"{DefaultMedwerkersSearchUri()}?q={searchText}&top={pageSize}&skip={skip}";
        
        internal static string DefaultLeerlingenSearchUri() => $"/api/leerlingen/zoeken";
        
        /// <summary>
        /// This has the same shape as the staff search URI but always appends rol=docent.
        /// </summary>
        internal static string LeerlingenSearchUri(string searchText, int pageSize, int skip) => $"{DefaultLeerlingenSearchUri()}?q={searchText}&top={pageSize}&skip={skip}&rol=docent";
        
        /// <summary>
        /// The birthday path is bound to the proxy's GetLeerlingenAsync, the same method the pupil
        /// search uses.
        /// </summary>
        internal Endpoint<ZenApiList<Leerling>> JarigenEndpoint()
            => EndPoint<ZenApiList<Leerling>>("/api/leerlingen/jarigen", personenProxy.GetLeerlingenAsync, DataRefresh.Normal);

        internal Endpoint<ZenApiList<Aanmelding>> AanmeldingenEndpoint(Leerling leerling)
            => EndPoint<ZenApiList<Aanmelding>>(leerling.Links.Aanmeldingen, personenProxy.GetAanmeldingenAsync, DataRefresh.Normal);

        private IObservable<byte[]> GetFotoAsync(string uri, bool forceRefresh = false)
        {
            // A missing or blank photo link emits null without calling the proxy.
            if (string.IsNullOrWhiteSpace(uri))
                return Observable.Return<byte[]>(null);

            // Photos use DataRefresh.VerySlow rather than Normal, and a ServiceNotFoundException
            // goes to CatchAndInsertDefaultValue together with ObjectCache and the uri.
            return Get(uri, personenProxy.Foto, forceRefresh.GetAndFetch(), DataRefresh.VerySlow)
                .CatchAndInsertDefaultValue<byte[], ServiceNotFoundException>(ObjectCache, uri);
        }
    }
}
