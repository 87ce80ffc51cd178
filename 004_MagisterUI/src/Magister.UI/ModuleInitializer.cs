/*
 * Registers the UI layer's services as singletons in the shared container and makes Prism create
 * view models through that same container.
 */
using Magister.Api.Interface;
using Magister.Core.Interfaces;
using Magister.UI.OPCompatibility;
using Magister.UI.Themes;
using Prism.Ioc;
using Prism.Mvvm;

namespace Magister.UI
{
    public static class ModuleInitializer
    {
        public static void Register(IDependencyContainer dependencyContainer)
        {
            dependencyContainer.RegisterTypeSingleton<INavigationService, NavigationService>();
            dependencyContainer.RegisterTypeSingleton<IThemesService, ThemesService>();

            // The adapter is registered as IContainerProvider and captured by the factory lambda,
            // so Prism's automatic view-model lookup resolves from the same registrations.
            var containerProvider = new ContainerRegistryAdapter(dependencyContainer);
            dependencyContainer.RegisterInstance<IContainerProvider>(containerProvider);
            ViewModelLocationProvider.SetDefaultViewModelFactory(type => containerProvider.Resolve(type));
        }
    }
}
