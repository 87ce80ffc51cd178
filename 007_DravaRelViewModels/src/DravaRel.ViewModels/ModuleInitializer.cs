/*
 * Registers the view model layer's services with the Prism container. RegisterSingleton entries
 * share one instance per container, Register entries give a new instance on each resolve, and
 * RegisterInstance entries hand out the given object.
 */
using Plugin.Fingerprint;
using Plugin.Fingerprint.Abstractions;
using Prism.Ioc;
using DravaRel.Utils.Logging;
using DravaRel.Utils.Services;
using DravaRel.ViewModels.Services;
namespace DravaRel.ViewModels
{
    public static class ModuleInitializer
    {
        public static void RegisterDependencies(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<ITranslationService, TranslationService>();
            containerRegistry.RegisterSingleton<IDialogService, DialogServiceLogger>();
            containerRegistry.RegisterSingleton<IFileSystemService, FileSystemService>();
            // The registry registers itself, so services can take IContainerRegistry as a
            // dependency.
            containerRegistry.RegisterInstance(containerRegistry);
            containerRegistry.Register<INavigationService, NavigationService>();
            containerRegistry.Register<IServices, ServicesImpl>();
            containerRegistry.Register<IUIServices, UIServices>();
            containerRegistry.Register<PiwikLogger>();
            containerRegistry.RegisterSingleton<ILogger, Logger>();
            containerRegistry.Register<IDeviceInfoService, DeviceInfoService>();
            containerRegistry.RegisterInstance<IFingerprint>(CrossFingerprint.Current);
        }
    }
}
