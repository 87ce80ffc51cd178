/*
 * Describes one column with its number, order, header, description, kind and flags. Its only
 * logic, IsGemiddeldeKolom, splits kinds into two groups that Cijfer uses for date display and
 * sort order.
 */
using Magister.Api.Enum;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class CijferKolom
	{
		public int Id { get; set; }

		public string KolomNaam { get; set; }

		public int KolomNummer { get; set; }

		public int KolomVolgNummer { get; set; }

		public string KolomKop { get; set; }

		public string KolomOmschrijving { get; set; }

		public KolomSoort KolomSoort { get; set; }

		public bool IsHerkansingKolom { get; set; }

		public bool IsDocentKolom { get; set; }

		public bool HeeftOnderliggendeKolommen { get; set; }

		public bool IsPTAKolom { get; set; }

		/// <summary>
		/// True for the eight normal and weighted average kinds listed, including the material
		/// variants. Any other KolomSoort value returns false, so a new average kind only counts
		/// once it is added to these cases.
		/// </summary>
		[JsonIgnore]
		public bool IsGemiddeldeKolom
		{
			get
			{
				var _soort = KolomSoort;

				switch (_soort)
				{
					case KolomSoort.NormaalGemiddelde: // normaal 
					case KolomSoort.GewogenPeriode: // Gewogen periode
					case KolomSoort.GewogenSchoolJaar: // Gewogen gemiddelde schooljaar
					case KolomSoort.GewogenTijdvak: // Gewogen tijdvak 
					case KolomSoort.NormaalMateriaalGemiddelde: // normaal materiaal
					case KolomSoort.GewogenMateriaalPeriode: // Gewogen materiaal periode
					case KolomSoort.GewogenMateriaalSchooljaar: // Gewogen materiaal schooljaar
					case KolomSoort.GewogenMateriaalTijdvak: // Gewogen materiaal tijdvak
						return true;

					default:
						return false;
				}
			}
		}

	}
}
