/*
 * Describes one related column of a Cijfer, with plain fields for period, study, column number,
 * weight factor, value text and flags.
 */
using System.Globalization;
using Magister.Api.Enum;
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class CijferGerelateerdeKolom : BaseModel
	{
		public string Lesperiode { get; set; }

		public string Studie { get; set; }

		public string Kolomnaam { get; set; }

		public int Kolomnr { get; set; }

		public string Cijferperiode { get; set; }

		public string TypeWeegfactor { get; set; }

		public string Groep { get; set; }

		public decimal Weegfactor { get; set; }

		public string Cijfer { get; set; }

		public bool TeltMee { get; set; }

		public string CVak { get; set; }

		public int VolgNr { get; set; }

		public KolomSoort SoortKolom { get; set; }

		public bool IsGeblokkeerd { get; set; }

		public string Kolomkop { get; set; }

		public bool IsVoldoende { get; set; }

		/// <summary>
		/// Formats Weegfactor like Cijfer.DisplayExtraInfoWeging, with at most two decimals plus
		/// "x". So 1.25 gives "1.25x" and 3 gives "3x", and the decimal separator follows
		/// CurrentUICulture.
		/// </summary>
		[JsonIgnore]
		public string DisplayExtraInfoWeging => string.Format(CultureInfo.CurrentUICulture, "{0:0.##}x", Weegfactor);
	}
}
