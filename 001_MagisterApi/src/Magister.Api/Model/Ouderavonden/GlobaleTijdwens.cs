/*
 * Geen and GeenVoorkeur are both 0, Vroeg is 1 and Laat is 2, while UNDEFINED is set to -1,
 * outside that range.
 */
namespace Magister.Api.Model.Ouderavonden
{
	public enum GlobaleTijdwens
	{
		Geen,
		Vroeg,
		Laat,
		GeenVoorkeur = 0,
		UNDEFINED = -1
	}
}
