/*
 * Loads details for persons from repositories and writes them onto the given entity objects
 * instead of returning them: personal data, stamklas, today's appointments, parents, address and
 * contact data, and photos. Most methods return a cold IObservable<Unit> that only signals
 * progress, so callers must subscribe before anything is fetched. Results are applied through
 * DoOnMainThread, or after ObserveOn(RxApp.MainThreadScheduler), before the entity's collections
 * and properties are changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DravaRel.Models.Entities.Accounts;
using DravaRel.Models.Entities.Agenda;
using DravaRel.Models.Entities.Personen;
using Persoon = DravaRel.Models.Entities.Personen.Persoon;
using DravaRel.Models.Extensions;
using DravaRel.Models.Repos;
using DravaRel.Utils;
using DravaRel.Utils.Services;
using ReactiveUI;

namespace DravaRel.Models.Providers
{
	public class Personen : IPersonen
	{
		private readonly IPersonenRepo personenRepo;
		private readonly IAfsprakenRepo afsprakenRepo;
		private readonly IVerantwoordingenRepo verantwoordingenRepo;

		public Personen(IPersonenRepo personenRepo, IAfsprakenRepo afsprakenRepo, IVerantwoordingenRepo verantwoordingenRepo)
		{
			this.personenRepo        = personenRepo ?? throw new ArgumentNullException(nameof(personenRepo));
			this.afsprakenRepo       = afsprakenRepo ?? throw new ArgumentNullException(nameof(afsprakenRepo));
			this.verantwoordingenRepo = verantwoordingenRepo ?? throw new ArgumentNullException(nameof(verantwoordingenRepo));
		}

		/// <summary>
		/// Only Leerling and Medewerker have a detail lookup; any other Persoon gets a single Unit
		/// at once, without a repository call.
		/// </summary>
		public IObservable<Unit> ExtendPersoonWithDetails(Persoon persoon, bool forceRefresh = false)
		{
			switch (persoon)
			{
				case Leerling leerling:
				return ExtendLeerling(leerling, forceRefresh);
				case Medewerker medewerker:
				return ExtendMedewerker(medewerker, forceRefresh);
				default:
				return Observable.Return(Unit.Default);
			}
		}

		public IObservable<Unit> ExtendLeerlingWithStamklas(Leerling leerling, bool forceRefresh = false)
		{
			return Observable.Defer(() =>
			{
				return personenRepo
					.GetAanmeldingen(leerling, forceRefresh)
					.DoOnMainThread(aanmelding =>
					            {
						            // The group of the first main registration becomes the
						            // stamklas, or null if there is none; its code is added to
						            // KlassenInternal once and never removed again.
						            leerling.Stamklas = aanmelding
							                                .FirstOrDefault(a => a.IsHoofdAanmelding)?.Groep;

						            var stamklasCode = leerling.Stamklas?.Code;
						            if (!string.IsNullOrWhiteSpace(stamklasCode) &&
						                !leerling.KlassenInternal.Contains(stamklasCode))
						            {
							            leerling.KlassenInternal.Add(stamklasCode);
						            }
					            })
					.ToUnit();
			});
		}
		
		public IObservable<Unit> ExtendPersoonWithAfsprakenForToday(Persoon persoon, bool forceRefresh = false)
		{
			// Defer makes Period.TodayWholeDay() run at each subscription, so a subscription made
			// on a later day asks for that day.
			return Observable.Defer(() =>
			{
				var period = Period.TodayWholeDay();

				var personenAfsprakenObservable = afsprakenRepo
					.GetPersoonAfsprakenAsync(persoon, period, forceRefresh)
					.Select(afspraken => afspraken.Select(a => new PersoonAfspraak(a)).ToList());

				var afsprakenMaatregelenObservable = verantwoordingenRepo
					.GetTerugkommaatregelen(persoon, period, forceRefresh)
					.Select(maatregelen => maatregelen.Select(m => new TerugkommaatregelAfspraak(m)).ToList())
					.DefaultIfEmpty(new List<TerugkommaatregelAfspraak>());

				var allAfspraken  = personenAfsprakenObservable
				                    .CombineLatest(afsprakenMaatregelenObservable, (afspraken, maatregelen) => afspraken
				                                      .Concat<Afspraak>(maatregelen))
				                    .ObserveOn(RxApp.MainThreadScheduler);
			
				return allAfspraken.Select(afspraken => 
					afspraken.MergeWith(persoon.AfsprakenVandaagInternal, false, false));
			});
		}

		public IObservable<Unit> ExtendLeerlingWithGegevensAndOuders(Leerling leerling, UserAccount account, bool forceRefresh = false)
		{
			return Observable.Defer(() =>
			{
				var oudersObservable  = ExtendLeerlingWithOuders(leerling, forceRefresh)
					.ObserveOn(RxApp.MainThreadScheduler);
				
				var oudersGegevensObservable = ExtendOudersWithAdresAndContactGegevens(leerling, account, forceRefresh);

				// Concat subscribes to the parents' details only after the parents step completes,
				// and the Defer in ExtendOudersWithAdresAndContactGegevens reads leerling.Ouders
				// only at that point.
				return oudersObservable.Concat(oudersGegevensObservable);
			});
		}

		public IObservable<Unit> ExtendPersoonWithAdresAndContactGegevens(Persoon persoon, UserAccount account, 
			bool forceRefresh = false)
		{
			// Observable.If checks the privilege at subscription; without it the source is empty,
			// so no request is made and the existing data stays as it is.
			var adresGegevens = Observable
				.If(() => account.HasNAWPrivilege(persoon),
					Observable.Defer(() => personenRepo.GetAdresgegevens(persoon, forceRefresh)))
				.ObserveOn(RxApp.MainThreadScheduler)
				.Do(gegevens => Replace(persoon.AdresgegevensInternal, gegevens))
				.ToUnit();
			
			var contactGegevens = Observable
				.If(() => account.HasNAWPrivilege(persoon),
					Observable.Defer(() => personenRepo.GetContactgegevens(persoon, forceRefresh)))
				.ObserveOn(RxApp.MainThreadScheduler)
				.Select(gegevens => gegevens.MergeWith(persoon.ContactgegevensInternal, false, false));

			// Emits one Unit for each address result and one for each contact result, and
			// completes with no Unit when the privilege is missing.
			return Observable.Merge(adresGegevens, contactGegevens);
		}
		
		public async Task<(int totalCount, IList<Medewerker> medewerkers)> GetMedewerkersAsync(string searchText, int pageSize, int skip = 0)
		{
			// Because the method is async, this exception surfaces through the returned task, not
			// at the call.
			if (searchText == null) throw new ArgumentNullException(nameof(searchText));

			return await personenRepo.GetMedewerkersAsync(searchText, pageSize, skip);
		}

		public async Task<(int totalCount, IList<Leerling> leerlingen)> GetLeerlingenAsync(string searchText, int pageSize, int skip = 0)
		{
			if (searchText == null) throw new ArgumentNullException(nameof(searchText));

			return await personenRepo.GetLeerlingenAsync(searchText, pageSize, skip);
		}

		public IObservable<IList<Leerling>> GetJarigenAsync(bool forceRefresh = false)
		{
			return personenRepo
				.GetJarigenAsync(forceRefresh)
				.Select(jarigen =>
				{
					// Taking the time once per result applies the same reference moment to every
					// Leerling in the filter.
					var now = AppDateTime.Now;

					return jarigen
						.Where(FilterBirthDays(now))
						.OrderBy(l => l.NextBirthday)
						.ToList();
				});
		}
		
		public IObservable<Unit> ExtendPersonWithFoto(Persoon persoon, bool forceRefresh = false)
		{
			return personenRepo
				.GetFotoAsync(persoon, forceRefresh)
				.DoOnMainThread(foto => persoon.Foto = foto)
				.ToUnit();
		}

		public IObservable<Unit> ExtendPersonsWithFoto(IList<Persoon> personen, bool forceRefresh = false)
		{
			return personen
				.Select(p => personenRepo.GetFotoAsync(p, forceRefresh).Select(foto => (p, foto)))
				.Merge()
				.ToList()
				.ObserveOn(RxApp.MainThreadScheduler)
				.Do(persoonFotos =>
				{
					foreach ((Persoon persoon, var foto) in persoonFotos) persoon.Foto = foto;
				})
				.ToUnit();
		}
		
		/// <summary>
		/// Keeps a Leerling whose next birthday, counted from now, is at most 6 days away: a
		/// birthday 5 days 23 hours ahead passes, one 6 days 1 hour ahead does not.
		/// </summary>
		internal static Func<Leerling, bool> FilterBirthDays(DateTime now) => l =>
		{
			return (l.GetNextBirthday(now) - now) <= TimeSpan.FromDays(6);
		};

		private static void Replace<T>(System.Collections.ObjectModel.ObservableCollection<T> collection,
			IEnumerable<T> newCollection)
		{
			// The collection is cleared before enumeration starts, so a newCollection that throws
			// leaves it empty or partly filled.
			collection.Clear();

			foreach (var item in newCollection)
			{
				collection.Add(item);
			}
		}
		
		private IObservable<Unit> ExtendLeerling(Leerling leerling, bool forceRefresh = false)
		{
			return personenRepo
				.GetLeerling(leerling, forceRefresh)
				.DoOnMainThread(updatedLeerling =>
				{
					updatedLeerling.CopyProperties(leerling, false);

					leerling.Geslacht     = updatedLeerling.Geslacht;
					leerling.StamNummer   = updatedLeerling.StamNummer;
				})
				.ToUnit();
		}
		
		private IObservable<Unit> ExtendMedewerker(Medewerker medewerker, bool forceRefresh = false) => 
			personenRepo
				.GetMedewerker(medewerker, forceRefresh)
				.DoOnMainThread(repoMedewerker => repoMedewerker.CopyProperties(medewerker, false))
				.ToUnit();

		private IObservable<Unit> ExtendLeerlingWithOuders(Leerling leerling, bool forceRefresh = false) => 
			personenRepo
				.GetOuders(leerling, forceRefresh)
				.ObserveOn(RxApp.MainThreadScheduler)
				.Select(updatedOuders => updatedOuders.MergeWith(leerling.OudersInternal, false, true));

		/// <summary>
		/// Each parent's address and contact requests are started through SelectMany and their
		/// Units pass through as they arrive; no parents means completion without a value.
		/// </summary>
		private IObservable<Unit> ExtendOudersWithAdresAndContactGegevens(Leerling leerling, UserAccount account, 
			bool forceRefresh = false) => 
			Observable.Defer(() =>
			{
				return Observable
					.ToObservable(leerling.Ouders)
					.SelectMany(ouder => ExtendPersoonWithAdresAndContactGegevens(ouder, account, forceRefresh));
			});
	}
}
