/*
 * Long and short description read from "omschrijving" and "korteOmschrijving"; only this assembly
 * sets them.
 */
using Newtonsoft.Json;

namespace DravaRel.Models.Entities.Personen
{
	public class Aanhef
	{
		[JsonProperty(PropertyName = "omschrijving")]
		public string Omschrijving { get; internal set; }

		[JsonProperty(PropertyName = "korteOmschrijving")]
		public string KorteOmschrijving { get; internal set; }
	}
}
