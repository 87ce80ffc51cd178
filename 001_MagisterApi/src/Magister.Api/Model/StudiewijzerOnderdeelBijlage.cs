/*
 * Attachment type for study-guide parts; it adds nothing to BaseBijlageExtension.
 */
using Magister.Api.Model.Base;

namespace Magister.Api.Model
{
	public class StudiewijzerOnderdeelBijlage : BaseBijlageExtension
	{
	}
}
