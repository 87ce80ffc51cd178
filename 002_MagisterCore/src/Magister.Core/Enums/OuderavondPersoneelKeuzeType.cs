/*
 * Three choice kinds numbered from 1, so the default value 0 matches no member.
 */
namespace Magister.Core.Enums
{
	public enum OuderavondPersoneelKeuzeType
	{
		Gespreksverzoeken = 1,
		Docenten = 2,
		Overige = 3
	}
}
