/*
 * Keys with explicit values 0 to 12 and no gaps. Several keys share their names with IAppSettings
 * properties, such as PNSHandle, LastKnownAppVersion, TokenState, ActieveThema and
 * GetThemeFromDevice.
 */
namespace Magister.Api.Enum
{
    public enum Key
    {
        DeviceUDID = 0,
        UserAccountId = 1,
        AccountId = 2,
        MasterView = 3,
        DetailView = 4,
        DetailId = 5,
        ZiekMeldenGezien = 6,
        PNSHandle = 7,
        LastKnownAppVersion = 8,
        TokenState = 9,
        LeermiddelLoginWarning = 10,
        ActieveThema = 11,
        GetThemeFromDevice = 12
    }
}
