/*
 * Push notification kinds. Onbekend is 0, the value left when nothing is set.
 */
namespace Magister.Core.Enums
{
	public enum PushNotificationType
	{
		Onbekend,
		Algemeen,
		Cijfer,
		Bericht,
	}
}
