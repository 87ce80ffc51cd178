/*
 * Uitgenodigd is 0, Afgemeld is 1 and Ingeschreven is 2, while Geroosterd, Gerooosterd and
 * Ingepland are all 3 and so compare equal.
 */
namespace Magister.Api.Model.Ouderavonden
{
	public enum OuderavondStatus
	{
		Uitgenodigd,
		Afgemeld,
		Ingeschreven,
		Geroosterd,
		Gerooosterd = 3,
		Ingepland = 3
	}
}
