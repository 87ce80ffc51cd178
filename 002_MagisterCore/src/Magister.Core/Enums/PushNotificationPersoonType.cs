/*
 * Person kinds for push notifications. Onbekend is 0 and so is the default value.
 */
namespace Magister.Core.Enums
{
	public enum PushNotificationPersoonType
	{
		Onbekend,
		Leerling,
		Ouder
	}
}
