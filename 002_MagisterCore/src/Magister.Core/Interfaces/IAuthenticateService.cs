/*
 * Login, profile URI lookup and logout for user accounts. Both Login arguments are optional and
 * default to null, and Login completes with a System.Reactive Unit.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Magister.Api.Exceptions;
using Magister.Api.Model;

namespace Magister.Core.Interfaces
{
	public interface IAuthenticateService
	{
		Task<Unit> Login(string schoolHost = null, LOUserInfo existingUserInfo = null);

		Task<Uri> GetProfileUri(UserAccount account);

		Task Logout(UserAccount account);
	}
}
