/*
 * Plain record of a period; its Naam feeds Cijfer.ExtraVakInfo.
 */
namespace Magister.Api.Model
{
	public class CijferPeriode
	{
		public int Id { get; set; }

		public string Naam { get; set; }

		public int VolgNummer { get; set; }
	}
}
