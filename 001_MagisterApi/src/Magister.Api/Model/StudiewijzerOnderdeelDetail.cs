/*
 * Holds the raw HTML body of one study-guide part.
 */
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
	public class StudiewijzerOnderdeelDetail : BaseModel
	{
		public string Html { get; set; }
	}
}
