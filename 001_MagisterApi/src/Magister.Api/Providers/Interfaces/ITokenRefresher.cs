/*
 * Declares a token refresh for a school host that returns a string dictionary. The refresh in
 * progress is exposed as RefreshTokensTask, DelayRefreshUntil holds refreshes back until a given
 * task ends, and two more calls persist or log the token state.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Magister.Api.Providers.Interfaces
{
    public interface ITokenRefresher
    {
        Task<IDictionary<string, string>> Refresh(string schoolHost, string iamRefreshToken, string iamAccessToken);

        void DelayRefreshUntil(Task task);

        void PersistTokenState();

        void LogOnInvalidTokenState();

        Task RefreshTokensTask { get; }
    }
}
