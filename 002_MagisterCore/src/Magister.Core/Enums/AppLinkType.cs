/*
 * Lists the link kinds the app-link handlers accept. Unknown (0) is what a missing or unparsed
 * location leaves.
 */
namespace Magister.Core.Enums
{
	public enum AppLinkType
	{
		Unknown = 0,

		Ouderavond = 1,

		Huiswerk = 2,

		Opdracht = 3,
	}
}
