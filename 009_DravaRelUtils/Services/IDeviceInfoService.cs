namespace DravaRel.Utils.Services
{
    /// <summary>
    /// Each member returns the app or device detail as a string.
    /// </summary>
    public interface IDeviceInfoService
    {
        string GetFullAppVersion();
        string GetAppVersion();
        string GetPlatformName();
        string GetPlatformVersion();
        string GetModel();
    }
}
