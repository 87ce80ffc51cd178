/*
 * Task-based contract taking a client id and refresh token, or a userinfo endpoint.
 */
using DravaRel.Utils.Auth;
using System.Threading.Tasks;

namespace DravaRel.Models.Repos
{
    public interface IIamRepo
    {
        Task RevokeIAMConnection(string clientId, string refreshToken);

        Task<UserInfo> FetchUserInfo(string userInfoEndpoint);
    }
}
