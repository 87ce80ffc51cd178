/*
 * Declares appointment access of two kinds. Asynchronous calls fetch, post, update, delete or
 * replace appointments for a person id. Synchronous calls read from a cache, keyed by id, by UTC
 * period, or by user account and period. External fetches and Synchronize take a Period, while the
 * combined appointment, measure and exam cache read takes a PeriodUTC, so callers must pass the
 * matching type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.EventArgs;
using DravaRel.Utils;
using Magister.Api.Model;
using Magister.Api.Enum;

namespace Magister.Api.Providers.Interfaces
{
	public interface IAfsprakenProvider
	{
		Task<List<Afspraak>> GetAfsprakenByPeriodExternAsync(Period period, int personId);

		Task<Afspraak> GetAfspraakAsync(int id, Source source, int personId);

		List<Afspraak> GetAfsprakenEnMaatregelenEnExamensFromCache(PeriodUTC periodUTC);

		Afspraak GetAfspraakFromCache(int id);

		Afspraak GetMaatregelFromCache(int id);

        Task<Afspraak> GetPlaceHolderAfspraakKWTByPeriodExternalAsync(Period period, int personId);

        /// <summary>
        /// Takes the ids of the old and the new appointment and reports success only as a bool.
        /// </summary>
        Task<bool> ReplaceAfspraakKWTAsync(int oldAfspraakId, int newAfspraakId, int personId);

        Task<bool> DeleteAfspraakAsync(Afspraak afspraak, int personId);

        Task<Afspraak> PostAfspraakAsync(Afspraak afspraak, int personId);

        Task<Afspraak> UpdateAfspraakAsync(Afspraak afspraak, int personId);

        List<Afspraak> GetCached(Guid userAccountId, Period period);

        Task<List<Afspraak>> Synchronize(int persoonId, Guid userAccountId, Period period);
    }
}
