/*
 * Checks device permissions through the Plugin.Permissions API. The asking variant first shows an
 * explanatory alert through Acr.UserDialogs when the platform says a rationale should be shown,
 * and then makes the system request.
 */
using Acr.UserDialogs;
using Magister.Api.Providers.Base;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Threading.Tasks;

namespace Magister.Api.Helper
{
    public static class PermissionHelper
    {
        public static async Task<bool> CheckAndAskDevicePermissionAsync(Permission permission)
        {
            var hasPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);


            // Any status other than Granted, such as Denied or Unknown, leads to a request.
            if (hasPermission != PermissionStatus.Granted)
            {
                if (await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(permission))
                {
                    var alertObject = GetAlertObject(permission);
                    // The alert is awaited, so the user dismisses it before the system prompt
                    // appears.
                    await UserDialogs.Instance.AlertAsync(alertObject.Message, alertObject.Title);
                }
                var status = await CrossPermissions.Current.RequestPermissionsAsync(permission);

                // The result dictionary is indexed by the requested permission, and only Granted
                // counts as success.
                return status[permission] == PermissionStatus.Granted;
            }

            // When permission is already granted, there is no dialog and no request.
            return true;
        }

        public static async Task<bool> CheckDevicePermissionAsync(Permission permission)
        {
            // Only reads the status and never prompts the user.
            var hasPermission = await CrossPermissions.Current.CheckPermissionStatusAsync(permission);
            return hasPermission == PermissionStatus.Granted;
        }

        private static AlertObject GetAlertObject(Permission permission)
        {
            // Storage gets its own message, and every other permission shares the default message;
            // both use the same title.
            if (permission == Permission.Storage)
            {
                return new AlertObject(ProviderResources.PERMISSION_DEFAULT_TITEL, ProviderResources.PERMISSION_STORAGE_MESSAGE);
            }
            return new AlertObject(ProviderResources.PERMISSION_DEFAULT_TITEL, ProviderResources.PERMISSION_DEFAULT_MESSAGE);
        }

        private class AlertObject
        {
            public string Message { get; set; }
            public string Title { get; set; }
            /// <summary>
            /// Arguments come as title then message, the reverse of the order of the properties.
            /// </summary>
            public AlertObject(string title, string message)
            {
                Message = message;
                Title = title;
            }
        }

    }
}
