/*
 * Declares parent-evening handling keyed by user account id. Asynchronous calls fetch the display
 * status and the invitations, and send a registration or a cancellation for an invitation.
 * Synchronous setters change availability, preferred day part, time wish and staff choices, and
 * three calls remove separate hints. The fetch calls return no value, so the GetCached methods are
 * this interface's only way to read invitations back.
 */
using System;
using System.Threading.Tasks;
using Magister.Api.Model.Ouderavonden;

namespace Magister.Api.Providers.Interfaces
{
	public interface IOuderavondenProvider
	{
		Task GetOuderavondWeergaveStatus(Guid userAccountId);
		Task GetOuderavondUitnodigingen(int persoonId, Guid userAccountId);
		Task SendOuderavondInschrijving(Guid userAccountId, Uitnodiging uitnodiging);
		Task SendOuderavondAfmelding(Guid userAccountId, Uitnodiging uitnodiging);

		Uitnodigingen GetCachedUitnodigingen(Guid userAccountId);
		Uitnodiging GetCachedUitnodiging(Guid userAccountId, int uitnodigingId);

		void SetDagdeelBeschikbaar(Guid userAccountId, Ouderavond ouderavond, Dagdeel dagdeel, bool beschikbaar);
		void SetVoorkeurDagdeel(Guid userAccountId, Ouderavond ouderavond, Dagdeel dagdeel);
		void RemoveVoorkeurDagdeel(Guid userAccountId, Ouderavond ouderavond);
		void SetDagdeelTijdwens(Guid userAccountId, Ouderavond ouderavond, Dagdeel dagdeel, GlobaleTijdwens keuze);
		void UpdatePersoneelkeuze(Guid userAccountId, int uitnodigingId, Personeelkeuze keuze);
		void RemovePersoneelkeuze(Guid userAccountId, int uitnodigingId, Personeelkeuze keuze);

		void RemoveDubbeleDuurHint(Guid userAccountId);
		void RemoveMustInschrijvenHint(Guid userAccountId);
		void RemoveMultiOuderavondenHint(Guid userAccountId);
	}
}
