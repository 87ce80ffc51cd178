/*
 * A two-valued result type: Handled is 0 and Unhandled is 1.
 */
namespace Magister.Core.Enums
{
	public enum LocalNotificationResult
	{
		Handled,
		Unhandled,
	}
}
