/*
 * Holds the seven services that IServices exposes; all are taken once in the constructor and never
 * replaced.
 */
using System;
using DravaRel.Utils.Logging;
using DravaRel.Utils.Services;
using Plugin.Fingerprint.Abstractions;

namespace DravaRel.ViewModels.Services
{
    public class ServicesImpl : IServices
    {
        /// <summary>
        /// Each argument is checked in parameter order, and the first null one raises an
        /// ArgumentNullException naming it. For example, with both ui and logger null the exception
        /// names ui. A constructed instance therefore has no null property.
        /// </summary>
        public ServicesImpl(IUIServices ui, IApplication application, IConnectivity connectivity,
            IDeviceInfoService deviceInfo, IFingerprint biometrics, IFileSystemService fileSystem, ILogger logger)
        {
            UI = ui ?? throw new ArgumentNullException(nameof(ui));
            Application = application ?? throw new ArgumentNullException(nameof(application));
            Connectivity = connectivity ?? throw new ArgumentNullException(nameof(connectivity));
            DeviceInfo = deviceInfo ?? throw new ArgumentNullException(nameof(deviceInfo));
            Biometrics = biometrics ?? throw new ArgumentNullException(nameof(biometrics));
            FileSystem = fileSystem ?? throw new ArgumentNullException(nameof(fileSystem));
            Logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public IUIServices UI { get; }
        public IApplication Application { get; }
        public IConnectivity Connectivity { get; }
        public IDeviceInfoService DeviceInfo { get; }
        public IFingerprint Biometrics { get; }
        public IFileSystemService FileSystem { get; }
        public ILogger Logger { get; }
    }
}
