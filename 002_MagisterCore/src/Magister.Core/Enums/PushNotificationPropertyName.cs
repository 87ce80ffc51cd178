/*
 * Nine property names, numbered 0 to 8 from Title to PAYLOAD.
 */
namespace Magister.Core.Enums
{
	public enum PushNotificationPropertyName
	{
		Title,
		Message,
		Type,
		NavigationInfo,
		PersoonId,
		Uuid,
		PersoonType,
		TenantId,
		PAYLOAD,
	}
}
