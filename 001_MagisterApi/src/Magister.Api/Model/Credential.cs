/*
 * Holds a user name and password pair; the parameterless constructor does nothing.
 */
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
	public class Credential : BaseModel
	{
		public string Gebruikersnaam { get; set; }

		public string Wachtwoord { get; set; }

		public Credential() { }
	}
}
