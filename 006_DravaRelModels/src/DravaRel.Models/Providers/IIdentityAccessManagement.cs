/*
 * Declares login through an external browser, which emits an AuthResult, and revocation of an IAM
 * connection by refresh token.
 */
using DravaRel.Utils.Auth;
using System;
using System.Threading.Tasks;

namespace DravaRel.Models.Providers
{
    public interface IIdentityAccessManagement
    {
        IObservable<AuthResult> LoginExternalBrowser(string tenant = null, string loginhint = null);

        Task RevokeIamConnection(string refreshToken);
    }
}
