/*
 * Plain record of an EAN, title, subject and link text, with no logic.
 */
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class Leermiddel : BaseModel
	{
		public string EAN { get; set; }

		public string Titel { get; set; }

		public string Vak { get; set; }

		public string Link { get; set; }
	}
}
