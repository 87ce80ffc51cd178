/*
 * Postal address with two read-only display strings that join the parts and skip blank ones.
 */
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class Adres : BaseModel
	{
		public int Id { get; set; }

		public string Straat { get; set; }

		public string Huisnummer { get; set; }

		public string Toevoeging { get; set; }

		public string Postcode { get; set; }

		public string Woonplaats { get; set; }

		[JsonIgnore]
		public string PostcodeWoonplaats
		{
			get
			{
				// With Postcode "1234 AB" and Woonplaats "Town" the result is "1234 AB Town". A
				// blank postcode yields only Woonplaats.
				var returnValue = Woonplaats;
				if (!string.IsNullOrWhiteSpace(Postcode))
					returnValue = Postcode + " " + returnValue;

				return returnValue;
			}
		}

		[JsonIgnore]
		public string StraatHuisnummerToevoeging
		{
			get
			{
				// With Straat "Main", Huisnummer "5" and Toevoeging "a" the result is "Main 5 a".
				// Blank parts add no extra space.
				var returnValue = Straat;
				if (!string.IsNullOrWhiteSpace(Huisnummer))
					returnValue = returnValue + " " + Huisnummer;

				if (!string.IsNullOrWhiteSpace(Toevoeging))
					returnValue = returnValue + " " + Toevoeging;

				return returnValue;
			}
		}
	}
}
