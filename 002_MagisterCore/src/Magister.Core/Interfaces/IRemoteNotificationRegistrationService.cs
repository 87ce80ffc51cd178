/*
 * Registers a push handle, either for the current user or for a given account with an explicit
 * host and token.
 */
using System.Threading.Tasks;
using Magister.Api.Model;

namespace Magister.Core.Interfaces
{
	public interface IRemoteNotificationRegistrationService
	{
		Task RegisterCurrentUser(string pnsHandle);

		Task RegisterUser(UserAccount userAccount, string pnsHandle, string host, string iamtoken);
	}
}
