/*
 * Passes lookups of the lesperiode for a given moment straight to the injected schoolstructuur
 * repository, which is required at construction.
 */
using System;
using DravaRel.Models.Entities.Schoolstructuur;
using DravaRel.Models.Repos;

namespace DravaRel.Models.Providers
{
	public class Schoolstructuur : ISchoolstructuur
	{
		private readonly ISchoolstructuurRepo schoolstructuurRepo;

		public Schoolstructuur(ISchoolstructuurRepo schoolstructuurRepo)
		{
			this.schoolstructuurRepo = schoolstructuurRepo ?? throw new ArgumentNullException(nameof(schoolstructuurRepo));
		}

		public IObservable<Lesperiode> GetLesperiode(DateTime dateTime) => schoolstructuurRepo.GetLesperiode(dateTime);
	}
}
