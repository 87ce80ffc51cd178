/*
 * Holds three availability choices, numbered 0 to 2: Beschikbaar, which is the default, Voorkeur,
 * and NietBeschikbaar.
 */
namespace Magister.Api.Model.Ouderavonden
{
	public enum Beschikbaarheid {
		Beschikbaar,
		Voorkeur,
		NietBeschikbaar
	}
}
