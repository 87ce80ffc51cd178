/*
 * Declares study-guide access for a person: all guides, guides for an appointment id, the parts of
 * one guide, and a single part by guide id and part id. Most of these calls take a Source
 * argument. Cache reads return all guides or the parts of one guide.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
	public interface IStudiewijzersProvider
	{
		Task<List<Studiewijzer>> GetStudiewijzersAsync(int personId, Source source);
		Task<List<Studiewijzer>> GetStudiewijzersByAfspraakIdAsync(int personId, int afspraakId);
		Task<List<StudiewijzerOnderdeel>> GetStudiewijzerOnderdelenAsync(int personId, int id, Source source);
		Task<StudiewijzerOnderdeel> GetStudiewijzerOnderdeelAsync(int personId, int studiewijzerId, int id, Source source);

		List<Studiewijzer> GetStudiewijzersFromCache();
		List<StudiewijzerOnderdeel> GetStudiewijzerOnderdelenFromCache(int studiewijzerId);
	}
}
