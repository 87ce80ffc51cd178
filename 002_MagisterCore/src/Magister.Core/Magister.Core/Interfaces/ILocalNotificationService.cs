/*
 * Shows a local notification. It takes a title, a message, a foreground flag, and a Func<Task>
 * callback to run when the notification is clicked.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Magister.Core.Enums;
using Xamarin.Forms;

namespace Magister.Core.Interfaces
{
    public interface ILocalNotificationService
    {
		Task ShowLocalNotification(string title, string message, bool receivedInForeGround, Func<Task> onNotificationClick);
    }
}
