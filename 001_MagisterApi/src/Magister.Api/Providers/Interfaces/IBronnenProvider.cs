/*
 * Declares asynchronous listing of folders, and of the items in one folder, for a person with a
 * Source argument, plus cache reads of one item by id or of a folder's items by map id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
	public interface IBronnenProvider
	{
		Task<List<Bron>> GetBronMappenAsync(int personId, Source source);
		Task<List<Bron>> GetBronnenFromMapAsync(int personId, Bron bron, Source source);

		Bron GetBronFromCache(int id);
		List<Bron> GetBronnenFromCache(int mapId);
	}
}
