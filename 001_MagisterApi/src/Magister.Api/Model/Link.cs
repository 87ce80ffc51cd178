/*
 * Plain pair of href and rel strings with no logic.
 */
namespace Magister.Api.Model
{
	public class Link
	{
		public string Href { get; set; }

		public string Rel { get; set; }
	}
}
