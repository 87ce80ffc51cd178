/*
 * Contract for showing a local notification that runs a callback when clicked.
 */
using System;
using System.Threading.Tasks;

namespace Magister.Core.Interfaces
{
    public interface ILocalNotificationService
    {
        Task ShowLocalNotification(string title, string message, bool receivedInForeGround, Func<Task> onNotificationClick);
    }
}
