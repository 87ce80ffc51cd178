/*
 * Two challenge kinds: UsernamePassword (0, the default) and ChangePassword (1).
 */
namespace Magister.Api.Enum
{
    public enum Challenge
    {
        UsernamePassword = 0,
        ChangePassword = 1
    }
}
