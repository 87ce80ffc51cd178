/*
 * Declares three Bericht actions without explicit values, so Nieuw is 0 and Doorsturen is 2.
 */
namespace Magister.Core.Enums
{
	public enum BerichtAction
	{
		Nieuw,
		Beantwoorden,
		Doorsturen
	}
}
