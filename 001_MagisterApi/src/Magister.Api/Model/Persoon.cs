/*
 * Person record bound from JSON, plus two computed values that the serializer skips: a display
 * name and a check for age eighteen.
 */
using System;
using System.Linq;
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class Persoon : BaseModel
	{
		public int Id { get; set; }

		public int PersoonId { get; set; }

		public string Roepnaam { get; set; }

		public string Tussenvoegsel { get; set; }

		public string Achternaam { get; set; }

		public string OfficieleVoornamen { get; set; }

		public string Voorletters { get; set; }

		public string OfficieleTussenvoegsels { get; set; }

		public string OfficieleAchternaam { get; set; }

		public DateTime Geboortedatum { get; set; }

		public string GeboorteAchternaam { get; set; }

		public string GeboortenaamTussenvoegsel { get; set; }

		public bool GebruikGeboortenaam { get; set; }

		public bool ZichtbaarVoorOuder { get; set; }

		/// <summary>
		/// Joins first name, infix and surname with single spaces and skips null or blank parts, so
		/// Roepnaam "A", a null Tussenvoegsel and Achternaam "B" give "A B".
		/// </summary>
		[JsonIgnore] public string VolledigeNaam => string.Join(" ", new[] { Roepnaam, Tussenvoegsel, Achternaam }.Where(deel => !string.IsNullOrWhiteSpace(deel)));

		/// <summary>
		/// False while the birth date is unset (MinValue); otherwise it becomes true on the local
		/// day on which the birth date plus 18 years is reached.
		/// </summary>
		[JsonIgnore] public bool IsAchttienJaar => Geboortedatum != DateTime.MinValue && Geboortedatum.Date.AddYears(18) <= DateTime.Today;
	}
}
