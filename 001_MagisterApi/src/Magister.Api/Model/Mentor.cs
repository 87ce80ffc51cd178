/*
 * Plain record with id, name, code and an OpleidingsGegevensId; OpleidingGegevens joins the names
 * for display.
 */
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class Mentor : BaseModel
	{
		public int Id { get; set; }

		public string Naam { get; set; }

		public string Code { get; set; }

		public int OpleidingsGegevensId { get; set; }
	}
}
