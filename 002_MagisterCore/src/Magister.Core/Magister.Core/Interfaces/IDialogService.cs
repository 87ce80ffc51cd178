using System;
using System.Threading.Tasks;

namespace Magister.Core.Interfaces
{
	public interface IDialogService
	{
		Task ShowAlertAsync(string title, string message, string buttonText);

		Task ShowAlertAsync(string title, string message);

		Task ShowAlertAsync(string message);

		Task ShowAlertAsync();

		Task<bool> ShowDialogAsync(string title, string message);

		Task<bool> ShowDialogAsync(string title, string message, string okText, string cancelText);

		void ShowToast(string message, Action action);

		Task<string> ShowActionSheet(string[] options, string verwijderen = null);
	}
}
