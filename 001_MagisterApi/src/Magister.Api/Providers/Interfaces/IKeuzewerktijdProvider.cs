using System.Threading.Tasks;
using Magister.Api.EventArgs;
using DravaRel.Utils;
using Magister.Api.Model;

namespace Magister.Api.Providers.Interfaces
{
	/// <summary>
	/// Elective work time (keuzewerktijd) for a period, with enrolling and unenrolling. Both write
	/// calls take the person id and an optional origin id.
	/// </summary>
	public interface IKeuzewerktijdProvider
	{
		Task<Keuzewerktijd> GetKeuzewerktijdAsync(Period period, int personId);

		/// <summary>
		///     Schrijft de referentiemedewerker in op een keuzewerktijd.
		/// </summary>
		/// <param name="keuze">Keuzewerktijd-keuze om te maken.</param>
		/// <returns>Geeft de geplaatste inschrijving terug.</returns>
		Task<KeuzewerktijdKeuze> PostInschrijvingAsync(KeuzewerktijdKeuze keuze, int personId, string originId = "");

		/// <summary>
		///     Verwijderd de bestaande inschrijving van referentiemedewerker op een keuzewerktijd.
		/// </summary>
		/// <param name="keuzewerktijdId">Keuzewerktijd om leerling uit te schrijven.</param>
		/// <returns>True als gelukt.</returns>
		Task<bool> DeleteInschrijvingAsync(int keuzewerktijdId, int personId, string originId = "");
	}
}
