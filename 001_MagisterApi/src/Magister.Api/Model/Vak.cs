/*
 * Plain record for a subject: numeric id, name and code.
 */
namespace Magister.Api.Model
{
	public class Vak
	{
		public int Id { get; set; }

		public string Naam { get; set; }

		public string Code { get; set; }
	}
}
