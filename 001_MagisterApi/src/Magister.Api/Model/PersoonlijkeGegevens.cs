/*
 * Holds one person's details: Persoon, address and communication data. Only Communicatie starts
 * non-null; the other references stay null until they are set.
 */
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
	public class PersoonlijkeGegevens : BaseModel
	{
		public int PersoonIdPersoonlijkeGegevens { get; set; }

		public Persoon Persoon { get; set; }

		public Communicatie Communicatie { get; set; } = new Communicatie();

		public Adres Adres { get; set; }

		public bool OudersMogenGegevensZien { get; set; }
	}
}
