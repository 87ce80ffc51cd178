/*
 * Per-type notification handling: process a CrossNotification, and pick the UserAccount to switch
 * to for it.
 */
using System.Threading.Tasks;
using Magister.Api.Model;

namespace Magister.Core.Notifications
{
	public interface INotificationTypeHandler
	{
		Task HandleNotification(CrossNotification notification, bool receivedInForeGround);

		UserAccount GetUserAccountToSwitchTo(CrossNotification notification);
	}
}
