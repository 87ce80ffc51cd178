/*
 * Holds contact fields and exposes a display version of each one. A display value shows "-" when
 * the field is null, empty or whitespace only, and the field itself otherwise.
 */
using Magister.Api.Model.Base;
using Newtonsoft.Json;

namespace Magister.Api.Model
{
	public class Communicatie : BaseModel
	{
		public int Id { get; set; }

		public string Email { get; set; }

		public string EmailPrive { get; set; }

		public string Mobiel { get; set; }

		public bool MoetEloBerichtenDoorsturen { get; set; }

		[JsonIgnore]
		public string EmailDisplay => !string.IsNullOrWhiteSpace(Email) ? Email : "-";

		[JsonIgnore]
		public string EmailPriveDisplay => !string.IsNullOrWhiteSpace(EmailPrive) ? EmailPrive : "-";

		[JsonIgnore]
		public string MobielDisplay => !string.IsNullOrWhiteSpace(Mobiel) ? Mobiel : "-";
	}
}
