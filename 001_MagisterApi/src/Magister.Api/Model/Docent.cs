/*
 * Plain record with id, name and code; KeuzewerktijdKeuze joins the names for display.
 */
namespace Magister.Api.Model
{
	public class Docent
	{
		public int Id { get; set; }

		public string Naam { get; set; }

		public string Code { get; set; }
	}
}
