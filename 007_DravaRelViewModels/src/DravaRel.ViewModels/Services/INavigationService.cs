/*
 * Navigation contract on Prism's navigation types: navigate to a named page or go back, each
 * returning an INavigationResult, read the current navigation URI path, or open a URI on the
 * device. The optional arguments default to animated, with useModalNavigation null and fromOutside
 * false.
 */
using System;
using System.Threading.Tasks;
using Prism.Navigation;

namespace DravaRel.ViewModels.Services
{
    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters = null,
            bool? useModalNavigation = null, bool animated = true, bool fromOutside = false);

        Task<INavigationResult> GoBackAsync(INavigationParameters parameters = null, bool? useModalNavigation = null,
            bool animated = true, bool fromOutside = false);

        string GetNavigationUriPath();

        void DeviceOpenUri(Uri uri);
    }
}
