/*
 * Declares assignment access in two styles. Task-based calls fetch the list and the detail and
 * take a Source argument. IObservable-based calls fetch the detail, extend an assignment with its
 * versions, and update one version; their Unit results signal only completion. Cache reads return
 * one assignment by id or all of them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Magister.Api.Enum;
using Magister.Api.Model.Opdrachten;

namespace Magister.Api.Providers.Interfaces
{
	public interface IOpdrachtenProvider
	{
		Task<List<Opdracht>> GetOpdrachtenAsync(int personId, Source source);
		Task<Opdracht> GetOpdrachtDetailAsync(int personId, int id, Source source);
		IObservable<Opdracht> GetOpdrachtDetail(int persoonId, int opdrachtId);
		IObservable<System.Reactive.Unit> ExtendOpdrachtWithOpdrachtVersies(Opdracht opdracht);
		IObservable<System.Reactive.Unit> UpdateOpdrachtVersie(OpdrachtVersie opdrachtVersie);

		Opdracht GetOpdrachtFromCache(int id);
		List<Opdracht> GetOpdrachtenFromCache();
	}
}
