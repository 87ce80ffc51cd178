/*
 * Light is 1 and Dark is 2, while NotSupported, Unspecified and Unsupported all share the default
 * value 0.
 */
namespace Magister.Api.Enum
{
    public enum  OSTheme
    {
        NotSupported = 0,
        Light = 1,
        Dark = 2,
        Unspecified = 0,
        Unsupported = 0
    }
}
