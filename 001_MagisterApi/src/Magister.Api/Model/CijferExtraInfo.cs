/*
 * Carries optional detail for one Cijfer: column kind, names, description, a decimal weight, and a
 * work-information date and text. Cijfer's detail display properties read these fields.
 */
using System;
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
	public class CijferExtraInfo : BaseModel
	{
		public int KolomSoort { get; set; }

		public string KolomNaam { get; set; }

		public string KolomKopNaam { get; set; }

		public string KolomOmschrijving { get; set; }

		public decimal Weging { get; set; }

		public DateTime? WerkInformatieDatumInvoer { get; set; }

		public string WerkInformatieOmschrijving { get; set; }
	}
}
