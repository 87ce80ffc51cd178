/*
 * Groups seven services (UI, application, connectivity, device info, fingerprint biometrics, file
 * system and logger) behind one interface, so a single injected object exposes all of them.
 */
using DravaRel.Utils.Logging;
using DravaRel.Utils.Services;
using Plugin.Fingerprint.Abstractions;

namespace DravaRel.ViewModels.Services
{
    public interface IServices
    {
        IUIServices UI { get; }
        IApplication Application { get; }
        IConnectivity Connectivity { get; }
        IDeviceInfoService DeviceInfo { get; }
        IFingerprint Biometrics { get; }
        IFileSystemService FileSystem { get; }
        ILogger Logger { get; }
    }
}
