/*
 * Declares IAM calls: reading UserInfo from an endpoint, and revoking a refresh token for a client
 * id.
 */
using DravaRel.Utils.Auth;
using System.Threading.Tasks;

namespace DravaRel.Models.Proxies
{
    public interface IIamProxy
    {
        Task<UserInfo> GetUserInfo(string userInfoEndpoint);

        Task RevokeToken(string clientId, string revokeEnpoint, string refreshToken);
    }
}
