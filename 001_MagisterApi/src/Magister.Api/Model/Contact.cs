/*
 * Plain record of a name split into parts, the full name and a ContactType, with no logic.
 */
using Magister.Api.Enum;
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
	public class Contact : BaseModel
	{
		public int Id { get; set; }

		public string Achternaam { get; set; }

		public string Voorletters { get; set; }

		public string Tussenvoegsels { get; set; }

		public string VolledigeNaam { get; set; }

		public ContactType Type { get; set; }
	}
}
