using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DynamicData;
using DravaRel.Models.Entities;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Cijfers;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Extensions;
using DravaRel.Models.Proxies;
using DravaRel.Models.Providers;
using DravaRel.Utils;
using DravaRel.Utils.Services;

namespace DravaRel.Models.Repos
{
	public class ToetsenRepo
		: BaseRepo, IToetsenRepo
	{
		/// <summary>
		/// Used only for the active account's Id, which goes into the toetsen list URL, so the list
		/// endpoint follows whichever account is active when a method runs.
		/// </summary>
		private readonly IAccounts accounts;
		private readonly IToetsenProxy toetsenProxy;

		public ToetsenRepo(IConnectivity connectivity, IObjectCache objectCache, IAccounts accounts, IToetsenProxy toetsenProxy)
			: base(connectivity, objectCache)
		{
			// Null dependencies fail here, at construction, rather than on the first request that
			// needs them.
			this.accounts = accounts ?? throw new ArgumentNullException(nameof(accounts));
			this.toetsenProxy = toetsenProxy ?? throw new ArgumentNullException(nameof(toetsenProxy));
		}

		/// <summary>
		/// Reads the toetsen list for the lesperiode through ToetsenEndpoint; forceRefresh is
		/// handed to GetAndFetch, and the list wrapper is unwrapped to its Items.
		/// </summary>
		public IObservable<IList<Toets>> GetToetsen(Lesperiode lesperiode, bool forceRefresh = false)
		{
			return Get(ToetsenEndpoint(lesperiode), RepoExtensions.GetAndFetch(forceRefresh))
				.Select(zenList => zenList.Items);
		}

		/// <summary>
		/// Loads one toets from its Self link, or from ToetsBaseUrl when that link is null. Once
		/// the proxy answers, the matching entry in the lesperiode's cached toetsen list is patched
		/// through UpdateCachedToets before the fetched toets is emitted, so the single item and
		/// the list agree.
		/// </summary>
		public IObservable<Toets> GetToetsAsync(Lesperiode lesperiode, Toets toets, bool forceRefresh)
		{
			return Get(toets.Links.Self ?? ToetsBaseUrl(toets),
				uri => toetsenProxy.GetToetsAsync(uri)
						.ToObservable()
						.SelectMany(updated => ObjectCache.EditItem(ToetsenEndpoint(lesperiode), UpdateCachedToets(updated))
														.Select(_ => updated)),
					RepoExtensions.GetAndFetch(forceRefresh));
		}

		public IObservable<IList<Koppeling>> GetKoppelingen(Toets toets, bool forceRefresh = false) =>
			Get(KoppelingenEndpoint(toets), RepoExtensions.GetAndFetch(forceRefresh)).Select(zenList => zenList.Items);

		public IObservable<IList<Koppeling>> GetKoppelingen(GerelateerdeToets toets, bool forceRefresh = false) =>
			Get(KoppelingenEndpoint(toets), RepoExtensions.GetAndFetch(forceRefresh)).Select(zenList => zenList.Items);

		/// <summary>
		/// The deelnemers come through GetDeelemersGerelateerdeBeoordelingen, which also merges in
		/// beoordelingen from related toetsen and keeps the cached AantalIngevoerd count current.
		/// </summary>
		public IObservable<IList<ToetsDeelnemer>> GetDeelnemers(Lesperiode lesperiode, Toets toets, bool forceRefresh = false) => ObjectCache.GetAndFetchLatest(Connectivity, DeelnemersEndpoint(toets).FetchLatest(forceRefresh), type =>  GetDeelemersGerelateerdeBeoordelingen(type, toets, lesperiode));

		public IObservable<IList<Periode>> GetPerioden(Koppeling koppeling, bool forceRefresh = false)
		{
			var studie = koppeling.Studievak.Studie;
			// Perioden come from the studie of the koppeling's studievak, with DataRefresh.Slow as
			// the refresh setting.
			return Get(studie.Links.Perioden ?? DefaultPeriodenUri(studie), toetsenProxy.GetPerioden, RepoExtensions.GetAndFetch(forceRefresh), DataRefresh.Slow).Select(zenList => zenList.Items);
		}

		public IObservable<IList<Entities.Cijfers.Kolom>> GetKolommen(Studievak studievak, Periode periode, bool forceRefresh = false) => 
			Get(KolommenEndpoint(studievak, periode), RepoExtensions.GetAndFetch(forceRefresh)).Select(kolommen => kolommen.Items);

		public IObservable<IList<GerelateerdeToets>> GetHerkansingen(Toets toets, bool forceRefresh = false) =>
			Get(HerkansingenEndpoint(toets), RepoExtensions.GetAndFetch(forceRefresh)).Select(zenList => zenList.Items);

		public IObservable<Unit> UpdateKoppelingen(Lesperiode lesperiode, Toets toets)
		{
			// The koppelingen are copied into a list now, because FromAsync runs the PUT only on
			// subscription; later changes to KoppelingenInternal are not sent.
			var koppelingen = toets.KoppelingenInternal.ToList();
			// After the PUT, the toets, its koppelingen and its deelnemers are re-fetched in
			// parallel with force refresh. LastOrDefaultAsync emits a single Unit once all three
			// have completed.
			return Observable.FromAsync(() => toetsenProxy.UpdateKoppelingen(KoppelingenEndpoint(toets).Uri, koppelingen))
				.SelectMany(_ =>
					Observable.Merge(GetToetsAsync(lesperiode, toets, true).ToUnit(),
						GetKoppelingen(toets, true).ToUnit(),
						GetDeelnemers(lesperiode,toets, true).ToUnit()).LastOrDefaultAsync());
		}

		/// <summary>
		/// Sends the toets with a PUT, then re-fetches it with force refresh so the cached list is
		/// patched too. LastAsync emits the final fetched value and fails if nothing was emitted.
		/// </summary>
		public IObservable<Toets> UpdateToets(Lesperiode lesperiode, Toets toets) 
			=> Observable.FromAsync(() => toetsenProxy.PutToets(ToetsEndpoint(toets, lesperiode).Uri, toets))
				.SelectMany(_ => GetToetsAsync(lesperiode, toets, true))
				.LastAsync();

		public IObservable<(Cijfer Cijfer, IList<Cijfer> AlleCijferkolommen)> UpdateBeoordeling(Lesperiode lesperiode, Toets toets, ToetsDeelnemer deelnemer, Resultaat resultaat)
		{
			// The delta is computed from the deelnemer's state before the PUT. It is later added
			// to the cached toets's AantalIngevoerd.
			var deltaIngevoerd = deelnemer.GetDeltaAantalIngevoerd(toets, resultaat);
			var uri = BeoordelingenUrl(toets, deelnemer);

			return Observable.FromAsync(() => toetsenProxy.PutBeoordeling(uri, resultaat))
				.SelectMany(response =>
				{
					// A returned Cijfer with no IngevoerdOp is treated as no cijfer at all, and
					// null is what gets written to the cache.
					var cacheCijfer = response.Cijfer?.IngevoerdOp == null ? null : response.Cijfer;

					// Three cache edits run together: the deelnemer in the deelnemers list, the
					// ingevoerd count on the toets, and the related-beoordelingen entry with the
					// same Id. The result tuple is emitted only after all three have finished.
					return Observable.Merge<Unit>(
								ObjectCache.EditItem(DeelnemersEndpoint(toets), deelnemer, cached => cached.UpdateBeoordeling(toets, cacheCijfer, response.AlleCijferkolommen)),
								ObjectCache.EditItem(ToetsenEndpoint(lesperiode), toets, cached => cached.Status.AantalIngevoerd += deltaIngevoerd),
								ObjectCache.EditItem(GerelateerdeBeoordelingenEndpoint(toets), gerelateerdeDeelnemers => gerelateerdeDeelnemers.FirstOrDefault(gerelateerde => deelnemer.Id == gerelateerde.Id), cachedDeelnemer => cachedDeelnemer.UpdateBeoordelingen(toets, cacheCijfer, response.AlleCijferkolommen)))
								.LastOrDefaultAsync()
							.Select(_ => (cacheCijfer, response.AlleCijferkolommen));
				});
		}

		public IObservable<Unit> UpdateBeoordelingen(Toets toets)
		{
			var endpoint = DeelnemersEndpoint(toets);
			// Applies UpdateToetsDeelnemerBeoordeling to the cached deelnemers list of this toets.
			return ObjectCache.EditItem(endpoint, UpdateToetsDeelnemerBeoordeling(toets));
		}

		public IObservable<Unit> DeleteToets(Lesperiode lesperiode, Toets toets)
		{
			// The cached list is changed only after the proxy delete completes. If the delete
			// fails, the error ends the sequence before the toets is removed from the cache.
			return Observable.FromAsync(() => toetsenProxy.DeleteToets(toets.Links.Self, toets))
				.SelectMany(_ => ObjectCache.EditItem(ToetsenEndpoint(lesperiode), toets.RemoveFromZenApiList()));
		}

		public IObservable<Toets> PostToets(Lesperiode lesperiode, ToetsType toetstype, DateTime afnamedatum, Les les, string title)
		{
			// The toetsen are posted under the active account's collection URL, not under the
			// lesperiode.
			var uri = ToetsenBaseUrl(accounts.ActiveUserAccount.Id);

			// The post answers with a location id and a location URI. The les is linked using the
			// id, and the full toets is then read back from the URI.
			async Task<Toets> ToetsenFetcher((int LocationId, string locationUri) response)
			{
				await toetsenProxy.UpdateLes($"api/m6/cijfers/toetsen/{response.LocationId}", les.Id);
				return await toetsenProxy.GetToetsAsync(response.locationUri);
			}

			return Observable.FromAsync(() => toetsenProxy.PostToets(uri, new Toets(toetstype, afnamedatum, title, les)))
				.SelectMany(ToetsenFetcher)
				.SelectMany(fetchedtoets => ObjectCache.EditItem(ToetsenEndpoint(lesperiode), fetchedtoets.AddToZenApiList())
											.Select(_ => fetchedtoets));
		}


		public IObservable<Toets> CreateHerkansing(Lesperiode lesperiode, Toets original, DateTime afnameOp)
		{
			var uri = original.Links.Herkansingen ?? DefaultHerkansingen(original);
			// The herkansing is posted and answers with a new Id and Location. The copy is a clone
			// of the original carrying that Id and Self link.
			return Observable.FromAsync(() => toetsenProxy.PostHerkansing(uri, afnameOp)).SelectMany(t =>
			{
				var copy = (Toets)original.Clone();
				copy.Id = t.Id;
				copy.Links.Self = t.Location;
				// Three fetches run: the original toets, its herkansingen list and the new copy.
				// Each ToetsEndpoint fetch also patches the cached toetsen list. Zip waits for one
				// value from each and passes on only the herkansing.
				return ObjectCache.Fetch(ToetsEndpoint(original, lesperiode))
					.Zip(ObjectCache.Fetch(HerkansingenEndpoint(original)), ObjectCache.Fetch(ToetsEndpoint(copy, lesperiode)),
						(_, __, herkansing) => herkansing);
			});

		}

		internal static string ToetsenBaseUrl(int persoonId) => $"/api/medewerkers/{persoonId}/cijfers/toetsen";

		internal static string ToetsBaseUrl(Toets toets) => $"/api/cijfers/toetsen/{toets.Id}";

		internal static string ToetsBaseUrl(GerelateerdeToets toets) => $"/api/cijfers/toetsen/{toets.Id}";

		/// <summary>
		/// For account Id 42 this gives "/api/medewerkers/42/cijfers/toetsen?begin=…&amp;einde=…",
		/// with both dates formatted by ToZenDateString.
		/// </summary>
		internal static string DefaultToetsenUrl(UserAccount userAccount, Lesperiode lesperiode) => ToetsenBaseUrl(userAccount.Id) +
		                                                                                              "?begin=" +lesperiode.Begin.ToZenDateString() +
		                                                                                              "&einde=" +lesperiode.Einde.ToZenDateString();

		internal static string DefaultKoppelingenUrl(Toets toets) => ToetsBaseUrl(toets) + "/koppelingen";

		internal static string DefaultKoppelingenUrl(GerelateerdeToets toets) => ToetsBaseUrl(toets) + "/koppelingen";

		internal static string DefaultDeelnemersUrl(Toets toets) => ToetsBaseUrl(toets) + "/deelnemers";

		/// <summary>
		/// Uses the deelnemer's PersoonId, not its Id. For toets 3 and PersoonId 7 the result is
		/// "/api/cijfers/toetsen/3/deelnemers/7/beoordelingen".
		/// </summary>
		internal static string DefaultBeoordelingenUrl(Toets toets, ToetsDeelnemer deelnemer) => $"{DefaultDeelnemersUrl(toets)}/{deelnemer.PersoonId}/beoordelingen";

		internal static string DefaultPeriodenUri(Studie studie) => $"/api/studies/{studie.Id}/cijfers/perioden";

		internal static string DefaultHerkansingen(Toets toets) => $"/api/medewerkers/cijfers/toetsen/{toets.Id}/herkansingen";

		/// <summary>
		/// The periode is added to the studievak's Kolommen link as a query. For periode Id 5 the
		/// suffix is "?periodeId=5".
		/// </summary>
		internal Endpoint<ZenApiList<Kolom>> KolommenEndpoint(Studievak studievak, Periode periode) =>
			EndPoint(studievak.Links.Kolommen + $"?periodeId={periode.Id}", toetsenProxy.GetKolommen, DataRefresh.Slow);

		/// <summary>
		/// Any fetch through this endpoint also patches the toets inside the lesperiode's cached
		/// toetsen list.
		/// </summary>
		internal Endpoint<Toets> ToetsEndpoint(Toets toets, Lesperiode lesperiode) => EndPoint(toets.Links.Self ?? ToetsBaseUrl(toets),
			toetsenProxy.GetToetsAsync).OnFetch(fetched => ObjectCache.EditItem(ToetsenEndpoint(lesperiode), UpdateCachedToets(fetched)));

		internal Endpoint<ZenApiList<ToetsDeelnemer>> DeelnemersEndpoint(Toets toets)
		{
			Endpoint<ZenApiList<ToetsDeelnemer>> result;
			async Task<ZenApiList<ToetsDeelnemer>> GetDeelnemersDelNietHerkansbaar(string uri)
			{
				var deelnemers = await toetsenProxy.GetDeelnemers(uri).ConfigureAwait(false);
				var nietHerkansbaar = toets.KoppelingenInternal.Where(k => k.IsNietHerkansbaar);
				// Extra work happens only for a toets with Volgnummer 1 that has at least one
				// koppeling flagged IsNietHerkansbaar.
				if (toets.Volgnummer == 1 && nietHerkansbaar.Any())
				{
					// The parent URI swaps the toets Id for BovenliggendeId in the fetched URI.
					// For example, "/api/cijfers/toetsen/12/deelnemers" with BovenliggendeId 9
					// becomes "/api/cijfers/toetsen/9/deelnemers".
					var bovenliggendeUri = uri.Replace(toets.Id.ToString(), toets.BovenliggendeId.ToString());
					var bovenLiggendeDeelnemers = await toetsenProxy.GetDeelnemers(bovenliggendeUri).ConfigureAwait(false);

					var nietHerkansbareStudies = nietHerkansbaar.Select(k => k.Studievak.Studie);
					// Only deelnemers whose Studie belongs to a niet-herkansbare koppeling take
					// their values from the parent toets.
					foreach (var deelnemer in deelnemers.Items.Where(d => nietHerkansbareStudies.Contains(d.Studie)))
					{
						// First throws if the parent list has no deelnemer equal, by ==, to this
						// one, so each such deelnemer must also be present in the parent toets.
						var bovenliggende = bovenLiggendeDeelnemers.Items.First(d => d == deelnemer);
						bovenliggende.CopyProperties(deelnemer);
					}
				}
				return deelnemers;
			}

			result = EndPoint(toets.Links.Deelnemers ?? DefaultDeelnemersUrl(toets),
				GetDeelnemersDelNietHerkansbaar);
			return result;
		}

		internal Endpoint<ZenApiList<GerelateerdeToetsDeelnemer>> GerelateerdeBeoordelingenEndpoint(Toets toets) =>
			EndPoint(toets.Links.GerelateerdeBeoordelingen,
				toetsenProxy.GetGerelateerdeDeelnemers);


		internal Endpoint<ZenApiList<GerelateerdeToets>> HerkansingenEndpoint(Toets toets) =>
			EndPoint(toets.Links.Herkansingen ?? DefaultHerkansingen(toets), toetsenProxy.GetHerkansingen);

		internal Endpoint<ZenApiList<Koppeling>> KoppelingenEndpoint(Toets toets)
		{
			Endpoint<ZenApiList<Koppeling>> result;
			async Task<ZenApiList<Koppeling>> ResolveNietHerkansbaar(string uri)
			{
				var koppelingen = await toetsenProxy.GetKoppelingen(uri).ConfigureAwait(false);
				var nietHerkansbaar =
					koppelingen.Items.Where(k => k.Kolom == null);
				// Here a koppeling counts as niet herkansbaar when it has no Kolom, and only for a
				// toets with Volgnummer 1.
				if (toets.Volgnummer == 1 && nietHerkansbaar.Any())
				{
					var bovenliggendeUri = uri.Replace(toets.Id.ToString(), toets.BovenliggendeId.ToString());
					var bovenLiggendeKoppelingen = await toetsenProxy.GetKoppelingen(bovenliggendeUri).ConfigureAwait(false);
					foreach (var koppeling in nietHerkansbaar)
					{
						// The parent koppeling is matched on Studievak. If none matches, First
						// throws.
						var bovenliggende =
							bovenLiggendeKoppelingen.Items.First(b => b.Studievak == koppeling.Studievak);
						bovenliggende.CopyProperties(koppeling);
						// The flag is set after copying, so the parent's values cannot overwrite
						// it. DeelnemersEndpoint filters on this same flag in the toets's
						// KoppelingenInternal.
						koppeling.IsNietHerkansbaar = true;
					}
				}

				return koppelingen;
			}

			result = EndPoint(toets.Links.Koppelingen ?? DefaultKoppelingenUrl(toets), ResolveNietHerkansbaar);
			return result;
		}

		internal Endpoint<ZenApiList<Koppeling>> KoppelingenEndpoint(GerelateerdeToets toets) =>
			EndPoint(toets.Links.Koppelingen ?? DefaultKoppelingenUrl(toets), toetsenProxy.GetKoppelingen);

		/// <summary>
		/// The deelnemer's own ToetsBeoordelingen link takes precedence over the built URL.
		/// </summary>
		internal string BeoordelingenUrl(Toets toets, ToetsDeelnemer deelnemer) => deelnemer.Links.ToetsBeoordelingen ?? DefaultBeoordelingenUrl(toets, deelnemer);

		/// <summary>
		/// The cache key depends on both the active account and the lesperiode. Every add, remove
		/// and patch of the toetsen list in this class goes through this endpoint.
		/// </summary>
		internal Endpoint<ZenApiList<Toets>> ToetsenEndpoint(Lesperiode lesperiode) =>
			EndPoint(DefaultToetsenUrl(accounts.ActiveUserAccount, lesperiode), toetsenProxy.GetToetsen);

		private static Func<ZenApiList<ToetsDeelnemer>, ZenApiList<ToetsDeelnemer>> UpdateToetsDeelnemerBeoordeling(Toets toets)
		{
			// Merges the cached deelnemers into the toets's DeelnemersInternal and returns the
			// cached list instance unchanged.
			return cacheList =>
			{
				toets.DeelnemersInternal.MergeWith(cacheList.Items, false);
				return cacheList;
			};
		}

		private static Func<ZenApiList<Toets>, ZenApiList<Toets>> UpdateCachedToets(Toets toets)
		{
			// Finds the entry in the cached list that EditItem matches to the fetched toets,
			// copies the fetched values into it and returns the same list instance.
			return cacheList =>
			{
				cacheList.Items.EditItem(toets, toEdit => toets.CopyProperties(toEdit));
				return cacheList;
			};
		}

		private IObservable<IList<ToetsDeelnemer>> GetDeelemersGerelateerdeBeoordelingen(GetType type, Toets toets, Lesperiode lesperiode)
		{
			// Every fresh deelnemers fetch recounts AantalIngevoerd on the cached toets. For
			// example, 30 deelnemers of whom 18 have a beoordeling set it to 18.
			var deelnemerEndpoint = DeelnemersEndpoint(toets).OnFetch(zenList => ObjectCache.EditItem(ToetsenEndpoint(lesperiode), toets, cached => cached.Status.AantalIngevoerd = zenList.Items.Count(d => d.HasBeoordeling)));

			// Observable.If has no else branch, so when the toets has no GerelateerdeBeoordelingen
			// link this sequence is empty.
			var cachedGerelateerde = Observable.If(() => toets.Links.GerelateerdeBeoordelingen != null, ObjectCache.Get(type, GerelateerdeBeoordelingenEndpoint(toets)));
			
			var result = ObjectCache.GetZenApiList(type, deelnemerEndpoint)
				.Zip(cachedGerelateerde.DefaultIfEmpty().Select(g => g?.Items ?? new List<GerelateerdeToetsDeelnemer>()),
				(deelnemers, gerelateerdeDeelnemers) =>
				{
					return deelnemers.Select(deelnemer =>
					{
						// Each deelnemer is matched by Id to a related deelnemer. When one is
						// found, MergeWith is called on that deelnemer's Beoordelingen with the
						// deelnemer's BeoordelingenInternal. The deelnemer object itself is
						// returned.
						var bestaandeBeoordelingen = gerelateerdeDeelnemers
							.Where(g => deelnemer.Id == g.Id)
							.Select(g => g.Beoordelingen)
							.FirstOrDefault();
						bestaandeBeoordelingen?.MergeWith(deelnemer.BeoordelingenInternal, false);
						return deelnemer;
					}).ToList();
				});
			return result;
		}
	}
}
