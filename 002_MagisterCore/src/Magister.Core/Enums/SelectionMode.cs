/*
 * Four selection modes. Default comes first and so has the value 0.
 */
namespace Magister.Core.Enums
{
	public enum SelectionMode
	{
		Default,
		Bericht,
		Berichten,
		Mappen
	}
}
