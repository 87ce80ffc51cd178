/*
 * Absence-justification record bound from service data. It holds the time span and lesson hour,
 * whether the absence is excused, its type and code, and the linked appointment. It also carries
 * seven pairs of flags; in each pair, one flag says whether a category applies and the other says
 * whether that category is excused.
 */
using System;
using Magister.Api.Enum;
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
	public class Verantwoording : BaseModel
	{
		public int Id { get; set; }

		public DateTime Start { get; set; }

		public DateTime Eind { get; set; }

		public int Lesuur { get; set; }

		/// <summary>
		/// Optional end lesson hour alongside Lesuur.
		/// </summary>
		public int? LesuurTM { get; set; }

		public bool Geoorloofd { get; set; }

		public string Omschrijving { get; set; }

		public VerantwoordingType VerantwoordingType { get; set; }

		public string Code { get; set; }

		public int AfspraakId { get; set; }

		public string AfspraakOnderwerp { get; set; }

		public string AfspraakLokatie { get; set; }

		public DateTime AfspraakStartDatum { get; set; }

		public bool HasAB { get; set; }
		public bool ABGeoorloofd { get; set; }
		public bool HasTL { get; set; }
		public bool TLGeoorloofd { get; set; }
		public bool HasZI { get; set; }
		public bool ZIGeoorloofd { get; set; }
		public bool HasUI { get; set; }
		public bool UIGeoorloofd { get; set; }
		public bool HasVR { get; set; }
		public bool VRGeoorloofd { get; set; }
		public bool HasMV { get; set; }
		public bool MVGeoorloofd { get; set; }
		public bool HasHV { get; set; }
		public bool HVGeoorloofd { get; set; }
	}
}
