/*
 * Notification-center helpers that release the current delegate, play a sound, and report whether
 * the local center can be used.
 */
using System.Threading.Tasks;

namespace Magister.Core.Interfaces
{
    public interface INotificationCenterHelper
    {
		void ReleaseCurrentDelegate();

		Task PlayNotificationSound();

		bool CanUseLocalNotificationCenter();
    }
}
