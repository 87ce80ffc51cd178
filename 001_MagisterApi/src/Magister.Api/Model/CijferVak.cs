/*
 * Plain record with id, name, description and an ordering number.
 */
namespace Magister.Api.Model
{
	public class CijferVak
	{
		public int Id { get; set; }

		public string Naam { get; set; }

		public string Omschrijving { get; set; }

		public int VolgNummer { get; set; }
	}
}
