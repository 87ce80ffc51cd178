/*
 * Immutable result of an authentication attempt: a success flag plus optional IAM tokens and user
 * info, which stay null unless given.
 */
namespace DravaRel.Utils.Auth
{
    public class AuthResult
    {
        public AuthResult(bool isAuthenticated, IAMTokens iamTokens = null, UserInfo userInfo = null)
        {
            IsAuthenticated = isAuthenticated;
            IAMTokens = iamTokens;
            UserInfo = userInfo;
        }

        public bool IsAuthenticated { get; }

        public IAMTokens IAMTokens { get; }

        public UserInfo UserInfo { get; }
    }
}
