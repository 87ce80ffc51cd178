/*
 * Holds one string constant, UserAgentName, whose value is Magister.
 */
namespace Magister.Api.Interface.Implementation
{
    public static class Constants
    {
        public const string UserAgentName = "Magister";
    }
}
