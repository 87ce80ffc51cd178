/*
 * Holds study data and a mentor list, and derives display strings from them. Most display strings
 * fall back to "-" when the value is null, empty or whitespace only.
 */
using System.Collections.Generic;
using System.Linq;
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class OpleidingGegevens : BaseModel
	{
		public int Id { get; set; }

		public string KlasOmschrijving { get; set; }

		public string StudieOmschrijving { get; set; }

		public string ProfielCodes { get; set; }

		public string Stamnummer { get; set; }

		public string Examennummer { get; set; }

		public List<Mentor> Mentoren { get; set; }

		/// <summary>
		/// Returns "-" for a null or empty list. Otherwise it joins the non-blank mentor names with
		/// ", ", which gives an empty string when every name is blank.
		/// </summary>
		[JsonIgnore]
		public string DisplayMentoren {
			get
			{
				if (Mentoren == null || !Mentoren.Any())
				{
					return "-";
				}

				var mentoren = Mentoren.Select(mentor => mentor.Naam).Where(s => !string.IsNullOrWhiteSpace(s));

				return string.Join(", ", mentoren);
			}
		}

		/// <summary>
		/// Appends the class and the profile with " - " only when each is non-blank, so "S", "4a"
		/// and "NT" give "S - 4a - NT". The study description itself is used unchanged.
		/// </summary>
		[JsonIgnore]
		public string StudieKlasEnProfiel
		{
			get
			{
				var studieKlasEnProfiel = StudieOmschrijving;

				if (!string.IsNullOrWhiteSpace(KlasOmschrijving))
				{
					studieKlasEnProfiel += $" - {KlasOmschrijving}";
				}

				if (!string.IsNullOrWhiteSpace(ProfielCodes))
				{
					studieKlasEnProfiel += $" - {ProfielCodes}";
				}

				return studieKlasEnProfiel;
			}
		}

		[JsonIgnore]
		public bool HeeftExamennummer => !string.IsNullOrWhiteSpace(Examennummer);

		[JsonIgnore]
		public string ProfielCodesDisplay => !string.IsNullOrWhiteSpace(ProfielCodes) ? ProfielCodes : "-";

		[JsonIgnore]
		public string StamnummerDisplay => !string.IsNullOrWhiteSpace(Stamnummer) ? Stamnummer : "-";

		[JsonIgnore]
		public string KlasOmschrijvingDisplay => !string.IsNullOrWhiteSpace(KlasOmschrijving) ? KlasOmschrijving : "-";
	}
}
